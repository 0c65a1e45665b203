/*
 * Supplies Skia typefaces, a text shaper, and fill and stroke paints. Each is created on first
 * request and kept in static fields or dictionaries that nothing here clears. Typefaces are loaded
 * from embedded font files whose paths are resolved through the given Wrapper. Paints are looked
 * up by every property that shapes them, so callers with equal arguments receive the same SKPaint
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using ALVITIA.Forms;
using SkiaSharp;
using SkiaSharp.HarfBuzz;
using XColor = Xamarin.Forms.Color;

namespace ALVITIA.Skia.Native
{
	public static class SkiaHelper
	{
		public static readonly EmbeddedFontResource FONT_DEFAULT = AssetsForms.FONT_LIBERATIONSANS_REGULAR;
		public static readonly EmbeddedFontResource FONT_DEFAULT_MONOSPACE = AssetsForms.FONT_DEJAVUSANSMONO;
		public static readonly ImmutableArray<EmbeddedFontResource> FONTS_KNOWN = ImmutableArray.ToImmutableArray (new []{
			AssetsForms.FONT_DEJAVUSANSMONO,
			AssetsForms.FONT_LIBERATIONSANS_REGULAR,
			AssetsForms.FONT_MATERIAL_ICONS
		});

		private static SKTypeface _typeface_default = null;
		private static SKTypeface _typeface_default_monospace = null;
		private static ImmutableArray<(EmbeddedFontResource FontResource, SKTypeface Typeface)> _typefaces_known = ImmutableArray.Create<(EmbeddedFontResource, SKTypeface)> ();
		private static SKShaper _shaper_default = null;
		private static readonly Dictionary<(DrawColor Color, bool Antialias, byte? Alpha), SKPaint> _cache_fillcolors = new Dictionary<(DrawColor, bool, byte?), SKPaint> ();
		private static readonly Dictionary<(DrawColor Color, float StrokeWidth, bool Antialias, SKStrokeCap? StrokeCap), SKPaint> _cache_strokecolors = new Dictionary<(DrawColor, float, bool, SKStrokeCap?), SKPaint> ();
		private static readonly Dictionary<IntPtr, SKFontMetrics> _cache_fontmetrics = new Dictionary<IntPtr, SKFontMetrics> ();

		/// <summary>
		/// An empty font name picks the default font, the MONOSPACE typeface picks the monospace
		/// default, and any other name is searched among the known fonts.
		/// </summary>
		public static SKTypeface ResolveTypeface (Wrapper wrapper, DrawTypeface typeface)
		{
			if (string.IsNullOrEmpty (typeface.FontName)) {
				return GetTypefaceDefault (wrapper);
			}
			if (typeface == DrawTypeface.MONOSPACE) {
				return GetTypefaceDefaultMonospace (wrapper);
			}
			return GetTypefaceByName (wrapper, typeface.FontName);
		}

		public static SKTypeface GetTypefaceDefault (Wrapper wrapper)
		{
			// The Wrapper matters only on the first call, which loads the file; later calls return
			// the cached typeface.
			if (_typeface_default == null) {
				_typeface_default = SKTypeface.FromFile (FONT_DEFAULT.ToFilePath (wrapper));
			}
			return _typeface_default;
		}

		public static SKTypeface GetTypefaceDefaultMonospace (Wrapper wrapper)
		{
			if (_typeface_default_monospace == null) {
				_typeface_default_monospace = SKTypeface.FromFile (FONT_DEFAULT_MONOSPACE.ToFilePath (wrapper));
			}
			return _typeface_default_monospace;
		}

		public static SKTypeface GetTypefaceByName (Wrapper wrapper, string name)
		{
			// All known fonts are loaded together on the first lookup by name, and later lookups
			// reuse them.
			if (_typefaces_known.IsEmpty) {
				_typefaces_known = FONTS_KNOWN.Select (f => (f, SKTypeface.FromFile (f.ToFilePath (wrapper)))).ToImmutableArray ();
				foreach (var (font_resource, typeface) in _typefaces_known) {
					Log.Debug ($"Font {font_resource.FileName} => typeface {typeface}");
				}
			}
			// Matches the first font whose file name contains name as a case-sensitive substring.
			// It falls back to the default when nothing matches or when the matched file failed to
			// load.
			return _typefaces_known.FirstOrDefault (tuple => tuple.FontResource.FileName.Contains (name)).Typeface ?? GetTypefaceDefault (wrapper);
		}

		public static SKShaper GetShaperDefault (Wrapper wrapper)
		{
			if (_shaper_default == null) {
				_shaper_default = new SKShaper (GetTypefaceDefault (wrapper));
			}
			return _shaper_default;
		}

		public static SKPaint GetFillPaint (DrawColor color, bool antialias = true, byte? alpha = null)
		{
			// When alpha is given, it replaces the color's own alpha and is part of the key, so
			// one color with different alphas gives separate paints.
			var key = (color, antialias, alpha);
			if (_cache_fillcolors.TryGetValue (key, out var paint)) {
				return paint;
			}
			paint = new SKPaint
			{
				IsAntialias = antialias,
				Color = (alpha.HasValue ? color.WithAlpha (alpha.Value) : color).ToSkia (),
				IsStroke = false
			};
			// Cached paints are shared, so changing one alters it for every later caller with the
			// same key.
			_cache_fillcolors[key] = paint;
			return paint;
		}

		public static SKPaint GetStrokePaint (DrawColor color, float stroke_width = 1, bool antialias = false, SKStrokeCap? strokeCap = null)
		{
			var key = (color, stroke_width, antialias, strokeCap);
			if (_cache_strokecolors.TryGetValue (key, out var paint)) {
				return paint;
			}
			paint = new SKPaint
			{
				IsAntialias = antialias,
				Color = color.ToSkia (),
				IsStroke = true,
				StrokeWidth = stroke_width
			};
			// Without a cap, the paint keeps SKPaint's default cap.
			if (strokeCap.HasValue) {
				paint.StrokeCap = strokeCap.Value;
			}
			_cache_strokecolors[key] = paint;
			return paint;
		}

		private static TextPaint _paint_debug = null;
		public static SKPaint GetDebugUnshapedTextPaint (Wrapper wrapper)
		{
			// A white, size 8 monospace paint is built once and reused for debug text.
			if (_paint_debug == null) {
				_paint_debug = new TextPaint (wrapper, XColor.White, 8, DrawTypeface.MONOSPACE);
			}
			return _paint_debug.GetUnshapedTextPaint ();
		}
	}
}
