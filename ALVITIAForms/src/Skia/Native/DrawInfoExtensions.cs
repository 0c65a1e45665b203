/*
 * Describes the pixel buffer a Skia renderer draws into, sized to the draw area and always BGRA
 * 8888 with premultiplied alpha.
 */
namespace ALVITIA.Skia.Native
{
	public static class DrawInfoExtensions
	{
		public static SkiaSharp.SKImageInfo GetNativeInfoForRenderer(this DrawInfo that) => new SkiaSharp.SKImageInfo(that.DrawWidth, that.DrawHeight, SkiaSharp.SKColorType.Bgra8888, SkiaSharp.SKAlphaType.Premul);
	}
}
