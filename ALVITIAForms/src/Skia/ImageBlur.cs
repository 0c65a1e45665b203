using System;

namespace ALVITIA.Skia
{
	public static class ImageBlur
	{
		/// <summary>
		/// Blurs the image in place: each pixel becomes the mean of the pixels around it (a box of
		/// radius 2, cut at the image's edges), horizontally and then vertically.
		/// </summary>
		public static void MakeBlur(ImageBuffer buffer, int radius = 2)
		{
			var width = buffer.Width;
			var height = buffer.Height;
			using (var image_array = new ImageColorArray(buffer))
			{
				var pixels = image_array.ColorArray;
				var copy = pixels.ToArray();
				_pass(copy, pixels, width, height, radius, 1, width);
				copy = pixels.ToArray();
				_pass(copy, pixels, height, width, radius, width, 1);
			}
		}

		/// <summary>
		/// One box-blur pass along lines of the given length; step walks within a line, line_step
		/// from one line to the next.
		/// </summary>
		private static void _pass(DrawColor[] source, Span<DrawColor> target, int length, int lines, int radius, int step, int line_step)
		{
			for (var line = 0; line < lines; line++)
			{
				var line_start = line * line_step;
				for (var i = 0; i < length; i++)
				{
					int r = 0, g = 0, b = 0, a = 0, n = 0;
					for (var j = Math.Max(0, i - radius); j <= Math.Min(length - 1, i + radius); j++)
					{
						var c = source[line_start + j * step];
						r += c.Red;
						g += c.Green;
						b += c.Blue;
						a += c.Alpha;
						n++;
					}
					target[line_start + i * step] = new DrawColor((byte)(r / n), (byte)(g / n), (byte)(b / n), (byte)(a / n));
				}
			}
		}
	}
}
