/*
 * Renders single characters to greyscale bitmaps from font files opened as FontFace objects. The
 * three bundled fonts are loaded once into a static array keyed by typeface. GetFace searches that
 * array, HasCharacter asks the face whether it has a glyph, and MakeCharacterBuffer rasterises one
 * glyph at a given size into a byte-per-pixel buffer sized to the glyph.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Runtime.InteropServices.ComTypes;
using ALVITIA.Rendering;
using ALVITIA.Skia.Fonts;
using ALVITIA.Forms;
using ALVITIA.Skia;

namespace ALVITIA.Skia
{
	public static partial class PrimitiveFontRendering
	{
		public static class ComplexFontRenderer
		{
			#region functions

			/// <summary>
			/// Null until the first lookup; afterwards it holds whichever fonts loaded successfully
			/// and is not rebuilt.
			/// </summary>
			private static ImmutableArray<(DrawTypeface typeface, FontFace font_face)>? _loaded_fonts;

			private static ImmutableArray<(DrawTypeface typeface, FontFace font_face)> _ensureLoaded(Wrapper wrapper)
			{
				if (!_loaded_fonts.HasValue)
				{
					var l = new List<(DrawTypeface, FontFace)>();

					foreach (var (typeface, ffr) in new[] { (DrawTypeface.DEFAULT, AssetsForms.FONT_LIBERATIONSANS_REGULAR), (DrawTypeface.MONOSPACE, AssetsForms.FONT_DEJAVUSANSMONO), (DrawTypeface.ICON, AssetsForms.FONT_MATERIAL_ICONS) })
					{
						try
						{
							var font_face = new FontFace(File.OpenRead(ffr.ToFilePath(wrapper)));
							l.Add((typeface, font_face));
						}
						catch (Exception exc)
						{
							// A font that fails to load is logged and skipped, so later lookups
							// for its typeface find no face.
							Log.Fatal($"Error loading font {ffr?.FileName} ({(typeface)}): {exc}");
						}
					}

					_loaded_fonts = l.ToImmutableArray();
				}

				return _loaded_fonts.Value;
			}

			private static FontFace GetFace(Wrapper wrapper, DrawTypeface desired_typeface)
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
				var face = GetFace(wrapper, typeface);

				// An unknown or unloaded typeface counts as not having the character.
				if (face == null)
					return false;

				return face.HasGlyph((CodePoint)character);
			}

			unsafe public static GreyImageBuffer MakeCharacterBuffer(Wrapper wrapper, char character, DrawTypeface typeface, int font_size)
			{
				var face = GetFace(wrapper, typeface);
				var glyph = face.GetGlyph((CodePoint)character, font_size);

				var width = glyph.RenderWidth;
				var height = glyph.RenderHeight;

				var result = new GreyImageBuffer(new GreyImageData { ByteArray = new byte[width * height] }, width, height);
				fixed (byte* p = result.Data.ByteArray)
				{
					// Pitch equals the width because the buffer holds one byte per pixel with rows
					// packed back to back, e.g. a 7x12 glyph uses 84 bytes.
					var surface = new FontSurface()
					{
						Bits = (IntPtr)p,
						Width = glyph.RenderWidth,
						Height = glyph.RenderHeight,
						Pitch = glyph.RenderWidth
					};

					for (int cnt = surface.Width * surface.Height, i = 0; i < cnt; i++)
						p[i] = 0;

					glyph.RenderTo(surface);
				}
				Console.WriteLine($"width = {width}, xheight = {height}");

				return result;
			}
			#endregion
		}
	}
}
