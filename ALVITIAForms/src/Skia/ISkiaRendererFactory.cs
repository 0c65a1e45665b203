namespace ALVITIA.Skia
{
	public interface ISkiaRendererFactory
	{
		SkiaBaseRenderer CreateRenderer(SkiaPlatform platform, IElementModel model);
	}

	/// <summary>
	/// Registered as a service per element type; SkiaRegistrar looks it up by the element's type.
	/// </summary>
	public interface ISkiaRendererFactory<TElement> : ISkiaRendererFactory, IService
	{
	}
}
