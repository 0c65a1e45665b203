using SkiaSharp;

namespace ALVITIA.Skia
{
	/// <summary>
	/// Decodes an image file (JPEG or any format SkiaSharp reads) into a BGRA ImageBuffer.
	/// </summary>
	public static class JpegDecoder
	{
		/// <summary>
		/// Null when the file cannot be decoded.
		/// </summary>
		public static ImageBuffer Decode(string full_path)
		{
			using var bitmap = SKBitmap.Decode(full_path);
			return _toBuffer(bitmap);
		}

		public static ImageBuffer Decode(byte[] bytes)
		{
			using var bitmap = SKBitmap.Decode(bytes);
			return _toBuffer(bitmap);
		}

		private static ImageBuffer _toBuffer(SKBitmap bitmap)
		{
			if (bitmap is null)
			{
				return null;
			}
			using var bgra = bitmap.ColorType == SKColorType.Bgra8888 ? bitmap.Copy() : bitmap.Copy(SKColorType.Bgra8888);
			return new ImageBuffer(new ImageData { ByteArray = bgra.Bytes }, bgra.Width, bgra.Height);
		}
	}
}
