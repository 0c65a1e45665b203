namespace ALVITIA.Forms
{
	/// <summary>
	/// A control that takes every click on it, so nothing beneath it is clicked (e.g. a dialog).
	/// </summary>
	public interface IClickAbsorberControl
	{
	}
}
