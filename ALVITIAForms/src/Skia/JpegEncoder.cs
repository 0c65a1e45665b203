using System;
using System.IO;
using System.Runtime.InteropServices;
using SkiaSharp;

namespace ALVITIA.Skia
{
	/// <summary>
	/// Encodes raw pixels (RGBA, 4 bytes a pixel, or RGB, 3) as a JPEG file through SkiaSharp.
	/// </summary>
	public static class JpegEncoder
	{
		/// <summary>
		/// Where the encoded bytes go.
		/// </summary>
		public interface IDestination
		{
			void Write(byte[] bytes);
		}

		/// <summary>
		/// Writes the encoded bytes to a stream.
		/// </summary>
		public sealed class StreamDestinationBuffer : IDestination
		{
			private readonly Stream _stream;

			public StreamDestinationBuffer(Stream stream)
			{
				_stream = stream;
			}

			public void Write(byte[] bytes) => _stream.Write(bytes, 0, bytes.Length);
		}

		/// <param name="quality">1 (smallest) to 100 (best).</param>
		public static void Encode(byte[] pixels, int width, int height, int components, int quality, IDestination destination)
		{
			if (components != 3 && components != 4)
				throw new ArgumentException($"{components} components a pixel: only 3 (RGB) and 4 (RGBA) are encoded", nameof(components));

			var rgba = pixels;
			if (components == 3)
			{
				rgba = new byte[width * height * 4];
				for (int i = 0, j = 0; i < width * height; i++, j += 3)
				{
					rgba[i * 4] = pixels[j];
					rgba[i * 4 + 1] = pixels[j + 1];
					rgba[i * 4 + 2] = pixels[j + 2];
					rgba[i * 4 + 3] = 255;
				}
			}

			var info = new SKImageInfo(width, height, SKColorType.Rgba8888, SKAlphaType.Unpremul);
			var handle = GCHandle.Alloc(rgba, GCHandleType.Pinned);
			try
			{
				using (var pixmap = new SKPixmap(info, handle.AddrOfPinnedObject(), info.RowBytes))
				using (var data = pixmap.Encode(SKEncodedImageFormat.Jpeg, Math.Clamp(quality, 1, 100)))
				{
					destination.Write(data.ToArray());
				}
			}
			finally
			{
				handle.Free();
			}
		}
	}
}
