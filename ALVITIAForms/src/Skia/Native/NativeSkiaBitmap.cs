/*
 * Wraps a decoded Skia bitmap so the drawing layer can turn it into an image that keeps a link to
 * the factory that made it.
 */
namespace ALVITIA.Skia.Native
{
	public sealed class NativeSkiaBitmap : DrawBitmap
	{
		private readonly NativeSkiaImageFactory _image_factory;
		private readonly SkiaSharp.SKBitmap _bitmap;

		public NativeSkiaBitmap(NativeSkiaImageFactory image_factory, SkiaSharp.SKBitmap bitmap)
		{
			_image_factory = image_factory;
			_bitmap = bitmap;
		}

		public override IDrawImageFactory GetImageFactory() => _image_factory;

		public override DrawImage ToImage()
		{
			return new NativeSkiaImage(_image_factory, SkiaSharp.SKImage.FromBitmap(_bitmap));
		}
	}
}
