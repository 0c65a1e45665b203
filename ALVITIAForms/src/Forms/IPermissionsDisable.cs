namespace ALVITIA.Forms
{
	/// <summary>
	/// A page or control whose permissions are not applied (it keeps its own visibility and enabled state).
	/// </summary>
	public interface IPermissionsDisable
	{
	}
}
