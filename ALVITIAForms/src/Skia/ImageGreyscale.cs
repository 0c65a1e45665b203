namespace ALVITIA.Skia
{
	/// <summary>
	/// Converts an image to greyscale
	/// </summary>
	public static class ImageGreyscale
	{
		/// <summary>
		/// Converts image to greyscale
		/// </summary>
		/// <param name="buffer">The image.</param>
		public static void MakeGrey(ImageBuffer buffer)
		{
			var width = buffer.Width;
			var height = buffer.Height;

			using (var imageArray = new ImageColorArray(buffer))
			{
				var array = imageArray.ColorArray;

				// Index is row * width + column; here x walks rows and y walks columns, so each
				// pixel is visited once.
				for (var y = 0; y < width; y++)
					for (var x = 0; x < height; x++)
					{
						var color = array[x * width + y];
						// The int sum peaks at 765, so dividing by 3 keeps it within 0..255 before
						// the byte cast.
						byte c = (byte)((color.Red + color.Green + color.Blue) / 3);
						color = new DrawColor(c, c, c, color.Alpha);
						array[x * width + y] = color;
					}
			}
		}
	}
}
