namespace ALVITIA.Forms
{
	/// <summary>
	/// A control whose permission rule can make it required.
	/// </summary>
	public interface IPermissionsHasRequired
	{
	}
}
