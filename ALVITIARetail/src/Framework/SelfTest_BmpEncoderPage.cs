/*
 * As soon as the page appears, it fills a 100x100 buffer with random bytes and encodes it as BMP.
 * The run passes only if Encode returns without throwing. Any exception is logged in full and
 * reported as failure.
 */
using System;
using ALVITIA.Forms;
using ALVITIA.Skia;

namespace ALVITIA.Framework
{
	class SelfTest_BmpEncoderPage : BasePageControl
	{
		public SelfTest_BmpEncoderPage(ALVITIA.Forms.IWindowContext window_context, Action<bool> on_result, Action<string> on_log) : base(window_context, "Bmp Encoder Test Page")
		{
			this.IsDeserializable = false;
			
			this.Appeared.Add(999, () =>
			{
				try
				{
					_encode();

					on_result(true);
				}
				catch (Exception e)
				{
					on_log($"{e}");
					on_result(false);
				}
			});
		}

		private void _encode()
		{
			// create an image buffer with a size that is typical for a one color picture
			var width = 100;
			var height = 100;
			var image_data = new ImageData() { ByteArray = new byte[4 * width * height] };
			var image_buffer = new ImageBuffer(image_data, width, height);
			var rnd = new Random();
			// The loop covers 4 * 100 * 100 = 40,000 bytes, four per pixel, matching the array
			// size allocated above.
			for (var i = 0; i < 4 * width * height; i++)
			{
				image_buffer.Data.ByteArray[i] = (byte)(rnd.Next() % 255);
			}
			
			// The encoded bytes are discarded through the out discard; only the absence of an
			// exception matters.
			BmpEncoder.Encode(image_buffer, out _);
		}
	}
}
