/*
 * Holds a Skia image for the drawing layer and caches its size at construction, so Width and
 * Height stay readable after Dispose releases the image.
 */
namespace ALVITIA.Skia.Native
{
	public sealed class NativeSkiaImage : DrawImage
	{
		private readonly NativeSkiaImageFactory _image_factory;
		private readonly SkiaSharp.SKImage? _image;
		private readonly int _width;
		private readonly int _height;

		public SkiaSharp.SKImage? Image => _image;
		public override int Width => _width;
		public override int Height => _height;

		public NativeSkiaImage(NativeSkiaImageFactory image_factory, SkiaSharp.SKImage image)
		{
			_image_factory = image_factory;
			_image = image;
			_width = image.Width;
			_height = image.Height;
		}

		public override void Dispose()
		{
			_image?.Dispose();
		}
	}
}
