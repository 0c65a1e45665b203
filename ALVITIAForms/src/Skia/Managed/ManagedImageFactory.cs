/*
 * Decodes the file at the given path with JpegDecoder into a ManagedBitmap, or returns null when
 * the decoder gives no buffer.
 */
using System.IO.Compression;
using ALVITIA.Forms;
using Newtonsoft.Json;
using SkiaSharp;

namespace ALVITIA.Skia.Managed
{
	public sealed class ManagedImageFactory : IDrawImageFactory
	{
		public DrawBitmap Decode (string full_path)
		{
			var buffer = JpegDecoder.Decode (full_path);
			if (buffer != null) {
				return new ManagedBitmap (this, buffer);
			}
			return null;
		}
	}
}
