using System;

namespace ALVITIA.Skia
{
	/// <summary>
	/// The pixels of an ImageBuffer as one DrawColor per pixel, for the length of the image.
	/// </summary>
	public readonly ref struct ImageColorArray
	{
		public Span<DrawColor> ColorArray { get; }

		public ImageColorArray(ImageBuffer buffer)
		{
			ColorArray = buffer.Data.ColorArray.AsSpan(0, buffer.Width * buffer.Height);
		}

		/// <summary>
		/// The span views the buffer's own array, so there is nothing to write back.
		/// </summary>
		public void Dispose()
		{
		}
	}
}
