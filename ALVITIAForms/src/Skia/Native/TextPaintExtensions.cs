/*
 * Builds and caches SkiaSharp paints for a TextPaint, looked up by its Wrapper and
 * UniqueIdentifier, and measures text with them. The unshaped paint uses full hinting for plain
 * strings. The glyph paint reads its input as glyph IDs for text that is already shaped.
 */
using Xamarin.Forms;
using ALVITIA.Standard;
using SkiaSharp;

namespace ALVITIA.Skia.Native
{
	public static class TextPaintExtensions
	{
		private static readonly ConcurrentCache<string, SKPaint> _cache_unshaped = ConcurrentCache.Create<string, SKPaint>();
		private static readonly ConcurrentCache<string, SKPaint> _cache_glyph = ConcurrentCache.Create<string, SKPaint>();

		public static void MeasureText (this TextPaint that, string text, out DrawRect out_bounds)
		{
			SKRect skRect = default;
			that.GetUnshapedTextPaint ().MeasureText (text, ref skRect);
			// Bounds come from Skia's measurement with the unshaped paint and are converted back
			// to a DrawRect.
			out_bounds = skRect.FromSkia ();
		}

		public static SKPaint GetUnshapedTextPaint (this TextPaint that)
		{
			// The font size is truncated to an integer, so 12.7 renders at 12.
			return _cache_unshaped.Get (that.Wrapper, that.UniqueIdentifier, () => new SKPaint
			{
				Typeface = SkiaHelper.ResolveTypeface (that.Wrapper, that.Typeface),
				TextSize = (int)that.FontSize,
				Color = that.Color.ToSkia (),
				HintingLevel = SKPaintHinting.Full,
				IsAutohinted = true,
				Style = SKPaintStyle.Fill,
				IsAntialias = true,
				LcdRenderText = true,
				DeviceKerningEnabled = true
			});
		}

		public static SKPaint GetGlyphPaint (this TextPaint that)
		{
			return _cache_glyph.Get (that.Wrapper, that.UniqueIdentifier, () => new SKPaint
			{
				Typeface = SkiaHelper.ResolveTypeface (that.Wrapper, that.Typeface),
				TextSize = (int)that.FontSize,
				Color = that.Color.ToSkia (),
				LcdRenderText = true,
				DeviceKerningEnabled = true,
				IsAntialias = true,
				TextEncoding = SKTextEncoding.GlyphId
			});
		}
	}
}
