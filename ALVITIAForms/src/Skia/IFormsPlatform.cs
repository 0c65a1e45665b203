namespace ALVITIA.Skia
{
	/// <summary>
	/// The platform an element model is drawn on (SkiaPlatform).
	/// </summary>
	public interface IFormsPlatform
	{
		Wrapper Wrapper { get; }
	}
}
