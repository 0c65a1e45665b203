using System;
using System.IO;

namespace ALVITIA.Skia
{
	/// <summary>
	/// Writes a 32-bit BGRA ImageBuffer as an uncompressed, top-down BMP file.
	/// </summary>
	public static class BmpEncoder
	{
		public static void Encode(ImageBuffer buffer, out byte[] bmp)
		{
			var pixel_bytes = buffer.Width * buffer.Height * 4;
			using var stream = new MemoryStream(54 + pixel_bytes);
			using var writer = new BinaryWriter(stream);
			writer.Write((byte)'B');
			writer.Write((byte)'M');
			writer.Write(54 + pixel_bytes);
			writer.Write(0);
			writer.Write(54);
			writer.Write(40);
			writer.Write(buffer.Width);
			// A negative height marks the rows as stored top to bottom.
			writer.Write(-buffer.Height);
			writer.Write((short)1);
			writer.Write((short)32);
			writer.Write(0);
			writer.Write(pixel_bytes);
			writer.Write(2835);
			writer.Write(2835);
			writer.Write(0);
			writer.Write(0);
			writer.Write(buffer.Data.ByteArray, 0, pixel_bytes);
			writer.Flush();
			bmp = stream.ToArray();
		}
	}
}
