/*
 * Resizes images by mapping each output pixel to a fractional input position and blending the one
 * or two nearest input columns and rows around it. The colour overload averages those samples
 * equally. The grey overload weights them by distance, then rescales the whole output so its peak
 * and mean non-zero values follow the input's. Both overloads read and write pixels as row-major
 * arrays indexed y * width + x, and only the output buffer is written.
 */
using System;

namespace ALVITIA.Skia
{
	/// <summary>
	/// Resize a image
	/// </summary>
	public static class ImageResize
	{
		/// <summary>
		/// Resizes the image from input to output
		/// </summary>
		/// <param name="input">The input.</param>
		/// <param name="output">The output.</param>
		/// <exception cref="ArgumentOutOfRangeException">input_width</exception>
		/// <exception cref="ArgumentOutOfRangeException">input_height</exception>
		/// <exception cref="ArgumentOutOfRangeException">output_width</exception>
		/// <exception cref="ArgumentOutOfRangeException">output_height</exception>
		public static void Resize(ImageBuffer input, ImageBuffer output)
		{
			var input_width = input.Width;
			var input_height = input.Height;
			var output_width = output.Width;
			var output_height = output.Height;

			// A zero dimension in either image ends the call before any pixel is touched; negative
			// sizes are not checked here.
			if (input_width == 0)
				throw new ArgumentOutOfRangeException(nameof(input_width));

			if (input_height == 0)
				throw new ArgumentOutOfRangeException(nameof(input_height));

			if (output_width == 0)
				throw new ArgumentOutOfRangeException(nameof(output_width));

			if (output_height == 0)
				throw new ArgumentOutOfRangeException(nameof(output_height));

			using (var input_array = new ImageColorArray(input))
			using (var output_array = new ImageColorArray(output))
			{
				var input_image = input_array.ColorArray;
				var output_image = output_array.ColorArray;

				for (var output_x = 0; output_x < output_width; ++output_x)
				{
					// The output column maps to input position output_x * input_width /
					// output_width. Floor and ceiling give two neighbouring columns, or a single
					// column when the position is a whole number. For example, with input width 10
					// and output width 4, output_x 1 maps to 2.5 (columns 2 and 3) and output_x 2
					// maps to 5.0 (column 5 only).
					var input_first_column = (int)(Math.Floor((double)output_x * (double)input_width / output_width));
					var input_last_column = (int)(Math.Ceiling((double)output_x * (double)input_width / output_width));

					for (var output_y = 0; output_y < output_height; ++output_y)
					{
						var input_first_row = (int)(Math.Floor((double)output_y * (double)input_height / output_height));
						var input_last_row = (int)(Math.Ceiling((double)output_y * (double)input_height / output_height));

						var redSum = 0;
						var greenSum = 0;
						var blueSum = 0;
						var numberOfSamples = 0;

						// Every sample in the box of at most 2×2 input pixels counts equally. The
						// `< input_width` and `< input_height` bounds stop a ceiling from reading
						// past the last column or row.
						for (var input_x = input_first_column; input_x <= input_last_column && input_x < input_width; ++input_x)
						{
							for (var input_y = input_first_row; input_y <= input_last_row && input_y < input_height; ++input_y)
							{
								var value = input_image[input_y * input_width + input_x];
								redSum += value.Red;
								greenSum += value.Green;
								blueSum += value.Blue;
								numberOfSamples++;
							}
						}
						// The division is integer division, so each averaged channel is truncated.
						// The three-argument DrawColor takes no alpha from the input.
						if (numberOfSamples != 0)
							output_image[output_y * output_width + output_x] = new DrawColor((byte)(redSum / numberOfSamples), (byte)(greenSum / numberOfSamples), (byte)(blueSum / numberOfSamples));
					}
				}
			}
		}


		/// <summary>
		/// Size the specified input and output.
		/// </summary>
		/// <param name="input">Input.</param>
		/// <param name="output">Output.</param>
		public static void Resize(GreyImageBuffer input, GreyImageBuffer output)
		{
			var input_width = input.Width;
			var input_height = input.Height;
			var output_width = output.Width;
			var output_height = output.Height;

			if (input_width == 0)
				throw new ArgumentOutOfRangeException(nameof(input_width));

			if (input_height == 0)
				throw new ArgumentOutOfRangeException(nameof(input_height));

			if (output_width == 0)
				throw new ArgumentOutOfRangeException(nameof(output_width));

			if (output_height == 0)
				throw new ArgumentOutOfRangeException(nameof(output_height));

			// The grey buffers hold one byte per pixel, laid out row-major like the colour arrays.
			var input_image = input.Data.ByteArray;
			var output_image = output.Data.ByteArray;

			// The maximum and mean are taken over non-zero input bytes only. Zero pixels therefore
			// neither pull the mean down nor count as samples.
			double maxInputValue = 0, averageValueInputValue = 0;
			var numberOfInputSamples = 0;
			for (var x = 0; x < input_width; x++)
				for (var y = 0; y < input_height; y++)
				{
					byte value = input_image[y * input_width + x];
					if (value != 0)
					{
						if (value > maxInputValue)
							maxInputValue = value;

						averageValueInputValue += value;
						numberOfInputSamples++;
					}
				}
			// Math.Max(1, …) avoids dividing by zero when every input byte is zero; the mean then
			// stays 0.
			averageValueInputValue /= Math.Max(1, numberOfInputSamples);

			for (var output_x = 0; output_x < output_width; ++output_x)
			{
				var input_x = (double)output_x * (double)input_width / output_width;
				var input_first_column = (int)(Math.Floor(input_x));
				var input_last_column = (int)(Math.Ceiling(input_x));

				for (var output_y = 0; output_y < output_height; ++output_y)
				{

					var input_y = (double)output_y * (double)input_height / output_height;
					var input_first_row = (int)(Math.Floor(input_y));
					var input_last_row = (int)(Math.Ceiling(input_y));

					double pixelSum = 0;
					double weightSum = 0;

					// now interpolate - only within absolute one pixel, towards the new position
					// and get pixel values from old position
					for (var input_x_iterator = input_first_column; input_x_iterator <= input_last_column && input_x_iterator < input_width; ++input_x_iterator)
					{
						double inner_pixelSum = 0;
						double inner_weightSum = 0;

						// Each row's weight is 1 minus its distance from the exact position.
						// Position 2.5 gives rows 2 and 3 a weight of 0.5 each, and position 5.0
						// gives row 5 alone a weight of 1.
						for (var input_y_iterator = input_first_row; input_y_iterator <= input_last_row && input_y_iterator < input_height; ++input_y_iterator)
						{
							var value = input_image[input_y_iterator * input_width + input_x_iterator];

							// compute y weighting
							var weighting = 1.0 - Math.Abs(input_y - input_y_iterator);

							// y value * weighting
							inner_pixelSum += value * weighting;
							inner_weightSum += weighting;
						}

						// compute x weighting
						var weighting_x = 1.0 - Math.Abs(input_x - input_x_iterator);
						// The column weight is computed the same way and multiplies the whole
						// row-weighted sum, so each input pixel ends up weighted by the product of
						// its x and y weights.
						pixelSum += inner_pixelSum * weighting_x;
						// Dividing by the summed weights keeps the result at full level for
						// fractional positions.
						weightSum += inner_weightSum * weighting_x;
					}

					// save pixel value into new image
					if (weightSum != 0)
						output_image[output_y * output_width + output_x] = (byte)(pixelSum / weightSum);
				}
			}

			// need to normalize contrast. As our inputs are white with a bit of black,
			// we need to add more black, so a pen stroke hasn't any saturation, even if it's black.
			double maxOutputValue = 0, averageValueOutputValue = 0;
			// Same statistics as on the input, now over the interpolated output, again skipping
			// zero bytes.
			var numberOfOutputSamples = 0;
			for (var x = 0; x < output_width; x++)
				for (var y = 0; y < output_height; y++)
				{
					byte value = output_image[y * output_width + x];
					if (value != 0)
					{
						if (value > maxOutputValue)
							maxOutputValue = value;

						averageValueOutputValue += value;
						numberOfOutputSamples++;
					}
				}
			averageValueOutputValue /= Math.Max(1, numberOfOutputSamples);

			// calculate factor to multiply every value by, so they are a bit darker
			var factor = (maxInputValue / Math.Max(1, maxOutputValue) + averageValueInputValue / Math.Max(1, averageValueOutputValue)) / 2;
			// The factor is the mean of two ratios, input max over output max and input mean over
			// output mean. For example, 200/160 = 1.25 and 120/100 = 1.2 give a factor of 1.225.
			// Math.Max(1, …) keeps an all-zero output from dividing by zero.
			for (var x = 0; x < output_width; x++)
				for (var y = 0; y < output_height; y++)
				{
					// Each byte is multiplied by the factor and clamped to 255 before the cast
					// truncates it. Zero bytes stay zero.
					byte value = output_image[y * output_width + x];
					value = (byte)Math.Max(0, Math.Min(value * factor, 255)); // Write value back
					output_image[y * output_width + x] = value;
				}


			// Same code again, only for debug output now
			double maxOutputValueAfterChange = 0, averageValueOutputValueAfterChange = 0;
			// This third pass only measures the rescaled output so it can be logged below; it
			// changes no pixels.
			var numberOfOutputSamplesAfterChange = 0;
			for (var x = 0; x < output_width; x++)
				for (var y = 0; y < output_height; y++)
				{
					byte value = output_image[y * output_width + x];
					if (value != 0)
					{
						if (value > maxOutputValueAfterChange)
							maxOutputValueAfterChange = value;

						averageValueOutputValueAfterChange += value;
						numberOfOutputSamplesAfterChange++;
					}
				}
			averageValueOutputValueAfterChange /= Math.Max(1, numberOfOutputSamplesAfterChange);

			// The log lists the average and then the maximum, each as input / output before
			// rescaling / output after rescaling.
			Log.Debug($"average_darkness = {averageValueInputValue} / {averageValueOutputValue} / {averageValueOutputValueAfterChange}  max_darkness = {maxInputValue} / {maxOutputValue} / {maxOutputValueAfterChange} ");
		}
	}
}
