/*
 * Decodes an image file through Skia into a bitmap wrapper, returning null when decoding fails.
 */
using SkiaSharp;

namespace ALVITIA.Skia.Native
{
	public sealed class NativeSkiaImageFactory : IDrawImageFactory
	{
		DrawBitmap? IDrawImageFactory.Decode(string full_path)
		{
			var bitmap = SKBitmap.Decode(full_path);
			return bitmap is null ? null : new NativeSkiaBitmap(this, bitmap);
		}
	}
}
