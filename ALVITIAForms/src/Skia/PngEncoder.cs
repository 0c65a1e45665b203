using SkiaSharp;

namespace ALVITIA.Skia
{
	public static class PngEncoder
	{
		/// <summary>
		/// Encodes the first Width*Height BGRA pixels of the buffer as PNG.
		/// </summary>
		public static void Encode(ImageBuffer buffer, out byte[] png)
		{
			var info = new SKImageInfo(buffer.Width, buffer.Height, SKColorType.Bgra8888, SKAlphaType.Unpremul);
			using var bitmap = new SKBitmap();
			unsafe
			{
				fixed (byte* p = buffer.Data.ByteArray)
				{
					bitmap.InstallPixels(info, (System.IntPtr)p, info.RowBytes);
					using var data = bitmap.Encode(SKEncodedImageFormat.Png, 100);
					png = data.ToArray();
				}
			}
		}
	}
}
