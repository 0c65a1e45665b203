/*
 * Scrambles an image in place by copying 4×4 pixel blocks from a regular grid to random positions
 * in a zero-filled scratch image, then copying the scratch image back over the whole buffer.
 * Target pixels that no block reaches therefore come back as zero bytes, and where blocks overlap,
 * later copies overwrite earlier ones.
 */
using System;
using ALVITIA.Diagnostics;

namespace ALVITIA.Skia
{
	/// <summary>
	/// Image scramble.
	/// </summary>
	public static class ImageScramble
	{
		/// <summary>
		/// Test of a scrambling algorithm, applies in order to obfuscate the signature image before storing it
		/// </summary>
		/// <param name="buffer">Buffer.</param>
		public static void Perform(ImageBuffer buffer)
		{
			var width = buffer.Width;
			var height = buffer.Height;

			var idata = new ImageData { ByteArray = new byte[width * height * 4] };
			var copy_buffer = new ImageBuffer(idata, width, height);

			using (var imageArray = new ImageColorArray(buffer))
			using (var targetArray = new ImageColorArray(copy_buffer))
			{
				var array = imageArray.ColorArray;
				var target_colors = targetArray.ColorArray;


				// For width 100, source blocks start at x = 0, 4, …, 92 (x < 96), so the last
				// strip of up to 4 columns and rows is never read. Each random target offset
				// ranges from 0 to width / 4 − 1 in pixels, here 0 to 24, and is not a multiple of
				// the block size.
				var RANDOM_SCALING_FACTOR = 4;
				var r = new Random();
				for (var x = 0; x < width - RANDOM_SCALING_FACTOR; x += RANDOM_SCALING_FACTOR)
					for (var y = 0; y < height - RANDOM_SCALING_FACTOR; y += RANDOM_SCALING_FACTOR)
					{
						var targetX = r.Next() % (int)Math.Floor((double)width / RANDOM_SCALING_FACTOR);
						var targetY = r.Next() % (int)Math.Floor((double)height / RANDOM_SCALING_FACTOR);
						for (var FX = 0; FX < RANDOM_SCALING_FACTOR; FX++)
							for (var FY = 0; FY < RANDOM_SCALING_FACTOR; FY++)
								target_colors[(targetY + FY) * width + (targetX + FX)] = array[(y + FY) * width + (x + FX)];
					}

				// Every pixel is overwritten from the scratch copy, including pixels outside any
				// copied block.
				for (var x = 0; x < width; x++)
					for (var y = 0; y < height; y++)
						array[y * width + x] = target_colors[y * width + x];
			}
		}
	}
}
