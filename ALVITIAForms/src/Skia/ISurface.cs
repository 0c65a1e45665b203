namespace ALVITIA.Skia
{
	/// <summary>
	/// A drawing target that owns its canvas; disposing it delivers the pixels.
	/// </summary>
	public interface ISurface
	{
		ICanvas Canvas { get; }
	}
}
