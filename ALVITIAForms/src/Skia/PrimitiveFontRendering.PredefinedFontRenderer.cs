/*
 * Draws characters from built-in bitmap tables instead of font files. Each table entry pairs a
 * character code with a text bitmap and its design width. GetCharacterBitmapString picks the table
 * for the typeface and finds the entry, and HasCharacter checks for an exact match.
 * MakeCharacterBuffer parses the text into a grey buffer and scales it to the requested font size.
 */
using System;
using System.Linq;
using ALVITIA.Assets.PredefinedFonts;
using ALVITIA.Rendering;
using ALVITIA.Skia;

namespace ALVITIA.Skia
{
	public static partial class PrimitiveFontRendering
	{
		public static class PredefinedFontRenderer
		{
			private static (int index, string name, int width, string bitmap)[] _predefined_bitmaps_regular { get { return ALVITIA.Assets.PredefinedFonts.LiberationSansRegular.PredefinedBitmaps.Value; } }
			private static (int index, string name, int width, string bitmap)[] _predefined_bitmaps_mono { get { return ALVITIA.Assets.PredefinedFonts.DejaVuSansMono.PredefinedBitmaps.Value; } }
			private static (int index, string name, int width, string bitmap)[] _predefined_bitmaps_icon { get { return ALVITIA.Assets.PredefinedFonts.MaterialIconsRegular.PredefinedBitmaps.Value; } }

			#region functions

			public static (string bitmap, int width) GetCharacterBitmapString(Wrapper wrapper, char character, DrawTypeface typeface, bool return_alternatives)
			{
				(int index, string name, int width, string bitmap)[] bitmaps;
				// Monospace uses its own table; ICON, or any typeface whose name contains "Icon",
				// uses the icon table; all others use the regular table.
				if (typeface == DrawTypeface.MONOSPACE)
					bitmaps = _predefined_bitmaps_mono;
				else if ((typeface == DrawTypeface.ICON) || typeface.FontName.Contains("Icon"))
					bitmaps = _predefined_bitmaps_icon;
				else
					bitmaps = _predefined_bitmaps_regular;

				var code = (int)character;
				string bitmap = null;
				var width = 0;

				if (bitmap == null)
				{
					// The loop does not stop at a match, so if a code appears twice the last entry
					// wins.
					foreach (var entry in bitmaps)
					{
						if (entry.index == code)
						{
							bitmap = entry.bitmap;
							width = entry.width;
						}
					}
				}

				// When alternatives are requested, a missing character falls back to the regular
				// table's entry with index 63, then to the first entry of the chosen table.
				if ((bitmap == null) & return_alternatives)
				{
					foreach (var entry in _predefined_bitmaps_regular)
					{
						if (entry.index == 63)
						{
							bitmap = entry.bitmap;
							width = entry.width;
						}
					}
				}

				if ((bitmap == null) & return_alternatives)
				{
					var entry = bitmaps.First();
					bitmap = entry.bitmap;
					width = entry.width;
				}

				return (bitmap, width);
			}

			public static bool HasCharacter(Wrapper wrapper, char character, DrawTypeface typeface)
			{
				var (bitmap_string, bitmap_width) = GetCharacterBitmapString(wrapper, character, typeface, false);
				if (bitmap_string == null)
					return false;

				return true;
			}

			public static GreyImageBuffer MakeCharacterBuffer(Wrapper wrapper, char character, DrawTypeface typeface, int font_size)
			{
				var (bitmap_string, bitmap_width) = GetCharacterBitmapString(wrapper, character, typeface, true);

				var font_width = 0;
				var font_lines = 1;
				var at_end = false;

				// This first pass sizes the bitmap, treating runs of non-whitespace separated by
				// whitespace as rows; tracing "ab cd ef" gives 3 rows and a width of 2.
				for (int index = 0; index < bitmap_string.Length; index++)
				{
					var c = bitmap_string[index];
					if (char.IsWhiteSpace(c))
					{
						at_end = true;
					}
					else
					{
						if (font_lines == 2)
							font_width++;
						if (at_end)
							font_lines++;
						at_end = false;
					}
				}

				Console.WriteLine($"width = {font_width}, height = {font_lines}");

				var font_buffer = new GreyImageBuffer(new GreyImageData { ByteArray = new byte[font_width * font_lines] }, font_width, font_lines);
				var font_bitmap = font_buffer.Data.ByteArray;

				at_end = false;
				int current_line = 0, current_column = 0;
				for (int index = 0; index < bitmap_string.Length; index++)
				{
					var c = bitmap_string[index];

					if (char.IsWhiteSpace(c))
					{
						current_column = 0;
						at_end = true;
					}
					else
					{
						if (at_end)
							current_line++;

						// '.' is empty and a digit d maps to d*255/9, so '9' gives 255 and '3'
						// gives 85.
						font_bitmap[current_line * font_width + current_column] = (c == '.') ? (byte)0 : (byte)((c - '0') * 255 / 9);
						current_column++;
						at_end = false;
					}
				}

				// The scale factor is the requested size over the entry's width; e.g. size 20 on
				// width 10 doubles a 7x9 bitmap to 14x18, rounding up.
				var zoom_factor = ((double)font_size / (double)bitmap_width);


				var resulted_font_width = (int)Math.Ceiling(font_width * zoom_factor);
				var resulted_font_lines = (int)Math.Ceiling(font_lines * zoom_factor);


				var result_buffer = new GreyImageBuffer(new GreyImageData { ByteArray = new byte[resulted_font_width * resulted_font_lines] }, resulted_font_width, resulted_font_lines);

				ImageResize.Resize(font_buffer, result_buffer);

				return result_buffer;
			}

			#endregion
		}
	}
}
