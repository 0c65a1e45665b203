namespace ALVITIA.Skia
{
	/// <summary>
	/// A 32-bit BGRA image in memory.
	/// </summary>
	public sealed class ImageBuffer
	{
		public ImageData Data { get; }
		public int Width { get; }
		public int Height { get; }

		public ImageBuffer(ImageData data, int width, int height)
		{
			Data = data;
			Width = width;
			Height = height;
		}
	}
}
