using ALVITIA.Rendering;

namespace ALVITIA.Skia
{
	/// <summary>
	/// An 8-bit coverage image (one byte a pixel), e.g. a rendered glyph.
	/// </summary>
	public sealed class GreyImageBuffer
	{
		public GreyImageData Data { get; }
		public int Width { get; }
		public int Height { get; }

		public GreyImageBuffer(GreyImageData data, int width, int height)
		{
			Data = data;
			Width = width;
			Height = height;
		}
	}
}
