namespace ALVITIA.Forms
{
	/// <summary>
	/// A control whose permission rule has a write (enabled) part.
	/// </summary>
	public interface IPermissionsHasWritable
	{
	}
}
