namespace ALVITIA.Forms
{
	/// <summary>
	/// A control whose own fields are searched for further controls when a page collects the
	/// elements its permissions apply to.
	/// </summary>
	public interface IPermissionsEnable
	{
	}
}
