/*
 * Renders characters with SkiaSharp typefaces loaded from the bundled font files. Fonts are loaded
 * once into a static list under several names, and GetFace looks a name up. MakeCharacterBuffer
 * draws the character onto a BGRA raster surface and keeps only its alpha channel as a grey
 * buffer. HasCharacter uses both to decide whether a glyph really renders.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using ALVITIA.Rendering;
using ALVITIA.Forms;
using ALVITIA.Skia;
using ALVITIA.Standard;
using SkiaSharp;

namespace ALVITIA.Skia
{
	public static partial class PrimitiveFontRendering
	{
		public static class SkiaFontRenderer
		{
			#region functions

			private static ImmutableArray<(DrawTypeface typeface, SKTypeface font_face)>? _loaded_fonts;

			private static ImmutableArray<(DrawTypeface typeface, SKTypeface font_face)> _ensureLoaded(Wrapper wrapper)
			{
				if (!_loaded_fonts.HasValue)
				{
					var l = new List<(DrawTypeface, SKTypeface)>();

					foreach (var (typeface, ffr) in new[] { (DrawTypeface.DEFAULT, AssetsForms.FONT_LIBERATIONSANS_REGULAR), (DrawTypeface.MONOSPACE, AssetsForms.FONT_DEJAVUSANSMONO), (DrawTypeface.ICON, AssetsForms.FONT_MATERIAL_ICONS) })
					{
						try
						{
							var font_file_path = ffr.ToFilePath(wrapper);
							var font_face = SKTypeface.FromFile(ffr.ToFilePath(wrapper));
							l.Add((typeface, font_face));
							// Each font is registered three times: under the built-in typeface,
							// under its full file name, and under the last two dot-separated parts
							// of that name, e.g. "x.y.ttf" also as "y.ttf".
							l.Add((new DrawTypeface(ffr.FileName), font_face));
							l.Add((new DrawTypeface(ffr.FileName.Split('.').TakeLast(2).Join(".")), font_face));
						}
						catch (Exception exc)
						{
							Log.Fatal($"Error loading font {ffr?.FileName} ({(typeface)}): {exc}");
						}
					}

					_loaded_fonts = l.ToImmutableArray();
				}

				return _loaded_fonts.Value;
			}

			private static SKTypeface GetFace(Wrapper wrapper, DrawTypeface desired_typeface)
			{
				var loaded_fonts = _ensureLoaded(wrapper);

				foreach (var (typeface, font_face) in loaded_fonts)
				{
					if (typeface == desired_typeface)
						return font_face;
				}

				return null;
			}

			public static bool HasCharacter(Wrapper wrapper, char character, DrawTypeface typeface)
			{
				try
				{
					var face = GetFace(wrapper, typeface);

					if (face == null)
					{
						Log.Debug($"face not found: {typeface}");
					}

					// Glyph id 0 is the font's missing glyph, so a string that maps only to 0
					// means the character is absent.
					if (face == null || Array.TrueForAll(face.GetGlyphs(character.ToString() ?? ""), g => g == 0))
						return false;

					// A trial bitmap at size 10 confirms that the glyph produces usable
					// dimensions; any exception is logged and treated as absent.
					return MakeCharacterBuffer(wrapper, character, typeface, 10) != null;
				}
				catch (Exception exc)
				{
					Log.Fatal(exc);
					return false;
				}
			}

			unsafe public static GreyImageBuffer MakeCharacterBuffer(Wrapper wrapper, char character, DrawTypeface typeface, int font_size)
			{
				var face = GetFace(wrapper, typeface);

				var paint = new SKPaint()
				{
					Typeface = face,
					TextSize = font_size,
					Color = SKColors.Black,
					HintingLevel = SKPaintHinting.Full,
					IsAutohinted = true,
					Style = SKPaintStyle.Fill,
					IsAntialias = false,
					LcdRenderText = true,
					DeviceKerningEnabled = true
				};

				var metrics = paint.FontMetrics;

				SKRect bounds = default;
				var t = paint.MeasureText(character.ToString() ?? "", ref bounds);

				// Four extra pixels give a two-pixel margin on each side, matching the x position
				// of 2 used when drawing.
				var width = (int)(Math.Ceiling(bounds.Width) + 4);
				// Ascent is negative in Skia metrics, so descent minus ascent is the full line
				// height, e.g. -15 and 5 give 20.
				var height = (int)Math.Ceiling(metrics.Descent - metrics.Ascent);

				Log.Debug($"descent = {metrics.Descent}, ascent = {metrics.Ascent}, top = {metrics.Top}, bottom = {metrics.Bottom}, leading = {metrics.Leading}");

				if (width == 0 || height == 0)
					return null;

				byte[] data = new byte[sizeof(UInt32) * width * height];
				fixed (byte* d = data)
				{
					using (var rasterSurface = SKSurface.Create(new SKImageInfo(width, height, SKColorType.Bgra8888, SKAlphaType.Premul),
						new IntPtr(d), sizeof(UInt32) * width))
					{
						// The baseline centres the ascent-descent span: with height 20, ascent -15
						// and descent 5, y = 10 + 5 = 15.
						rasterSurface.Canvas.DrawText(character.ToString() ?? "", new SKPoint(2, height / 2 - (metrics.Descent + metrics.Ascent) / 2), paint);
					}
				}

				var result = new GreyImageBuffer(new GreyImageData { ByteArray = new byte[width * height] }, width, height);
				fixed (byte* p = result.Data.ByteArray)
				{
					// Byte 3 of each four-byte BGRA pixel is alpha, which becomes the grey
					// coverage value.
					for (int cnt = result.Width * result.Height, i = 0; i < cnt; i++)
						p[i] = data[i * 4 + 3];
				}

				Console.WriteLine($"width = {width}, skia xheight = {height}");

				return result;
			}

			#endregion
		}
	}
}
