namespace ALVITIA.Skia
{
	/// <summary>
	/// A view that acts as a button.
	/// </summary>
	public interface IViewButtonControl
	{
	}
}
