/*
 * Converts the drawing layer's colour, point, size and rectangle values to and from SkiaSharp
 * types field by field, so canvas code can hand them to Skia calls.
 */
namespace ALVITIA.Skia.Native
{
	public static class CastExtensions
	{
		/// <summary>
		/// Colour converts one way only, passing the packed raw value straight to Skia's
		/// constructor.
		/// </summary>
		public static SkiaSharp.SKColor ToSkia(this DrawColor that) => new SkiaSharp.SKColor(that.RawColor);

		public static SkiaSharp.SKPoint ToSkia(this DrawPoint that) => new SkiaSharp.SKPoint(that.X, that.Y);
		public static DrawPoint FromSkia(this SkiaSharp.SKPoint that) => new DrawPoint(that.X, that.Y);

		public static SkiaSharp.SKSize ToSkia(this DrawSize that) => new SkiaSharp.SKSize(that.Width, that.Height);
		public static DrawSize FromSkia(this SkiaSharp.SKSize that) => new DrawSize(that.Width, that.Height);

		/// <summary>
		/// Copies the four edges rather than location and size, so both sides keep the same edge
		/// coordinates.
		/// </summary>
		public static SkiaSharp.SKRect ToSkia(this DrawRect that) => new SkiaSharp.SKRect(that.Left, that.Top, that.Right, that.Bottom);
		public static DrawRect FromSkia(this SkiaSharp.SKRect that) => new DrawRect(that.Left, that.Top, that.Right, that.Bottom);

		/// <summary>
		/// Returns an empty path: none of the DrawPath geometry is carried over.
		/// </summary>
		public static SkiaSharp.SKPath ToSkia(this DrawPath that)
		{
			return new SkiaSharp.SKPath();
		}
	}
}
