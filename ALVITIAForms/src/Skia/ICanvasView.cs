namespace ALVITIA.Skia
{
	/// <summary>
	/// A view whose content a renderer draws on a canvas.
	/// </summary>
	public interface ICanvasView
	{
	}
}
