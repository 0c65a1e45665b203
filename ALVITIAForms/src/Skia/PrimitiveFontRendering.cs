/*
 * Turns characters into grey coverage bitmaps, cached per character, typeface and size, and then
 * either blends them into a BGRA pixel buffer or PNG-encodes them in a given color. _makeLayout
 * measures every character from its cached bitmap and places boxes left to right, with optional
 * wrapping. DrawText passes each placed character to a caller-supplied drawing delegate.
 */
using ALVITIA.Skia;
using ALVITIA.Standard;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using SkiaSharp;
using System.Buffers;

namespace ALVITIA.Skia
{
	public static partial class PrimitiveFontRendering
	{
		#region properties

		/// <summary>
		/// Keyed by the concatenated character, typeface text and font size; the encoded cache also
		/// appends the raw color.
		/// </summary>
		private static ConcurrentCache<string, GreyImageBuffer> _cache_characters = ConcurrentCache.Create<string, GreyImageBuffer>();
		private static ConcurrentCache<string, EncodedImageBuffer> _cache_characters_encoded = ConcurrentCache.Create<string, EncodedImageBuffer>();

		#endregion

		#region functions

		public static GreyImageBuffer GetCharacter(Wrapper wrapper, char character, DrawTypeface typeface, int font_size)
		{
			var key = new System.Text.StringBuilder()
				.Append(character)
				.Append(typeface)
				.Append(font_size)
				.ToString();

			return _cache_characters.Get(wrapper, key, () =>
			{
				GreyImageBuffer character_bitmap = null;

				// Characters found in the predefined tables are rendered from them; otherwise the
				// predefined renderer is called again with alternatives, so it substitutes its
				// fallback bitmap.
				if ((character_bitmap == null) && (PredefinedFontRenderer.HasCharacter(wrapper, character, typeface)))
				{
					character_bitmap = PredefinedFontRenderer.MakeCharacterBuffer(wrapper, character, typeface, font_size);
				}

				if (character_bitmap == null)
				{
					character_bitmap = PredefinedFontRenderer.MakeCharacterBuffer(wrapper, character, typeface, font_size);
				}

				return character_bitmap;
			});
		}

		public static EncodedImageBuffer GetCharacterAsEncodedBitmap(Wrapper wrapper, char character, DrawTypeface typeface, int font_size, DrawColor font_color)
		{
			var key = new System.Text.StringBuilder()
				.Append(character)
				.Append(typeface)
				.Append(font_size)
				.Append(font_color.RawColor)
				.ToString();

			return _cache_characters_encoded.Get(wrapper, key, () =>
			{
				var grey_image_buffer = GetCharacter(wrapper, character, typeface, font_size);
				var pre = grey_image_buffer.Data.ByteArray;
				var width = grey_image_buffer.Width;
				var height = grey_image_buffer.Height;

				// Rent may return an array larger than 4*width*height; only width*height pixels
				// are written, and the array goes back to the pool once the PNG is encoded.
				var buffer = new ImageBuffer(new ImageData() { ByteArray = ArrayPool<byte>.Shared.Rent(4 * width * height) }, width, height);
				byte[] bitmap;
				using (var image_color_array = new ImageColorArray(buffer))
				{
					var colors = image_color_array.ColorArray;
					// White text is drawn as WhiteSmoke instead.
					if (font_color == DrawColors.White)
						font_color = DrawColors.WhiteSmoke;
					for (int x = 0; x < width; x++)
					{
						for (int y = 0; y < height; y++)
						{
							// Each nonzero coverage value becomes the font color with that value
							// as alpha; zero coverage becomes fully transparent.
							var value = pre[y * width + x];
							if (value != 0)
							{
								colors[y * width + x] = font_color.WithAlpha(value);
							}
							else
							{
								colors[y * width + x] = DrawColors.Transparent;
							}
						}
					}
				}

				PngEncoder.Encode(buffer, out bitmap);
				ArrayPool<byte>.Shared.Return(buffer.Data.ByteArray);

				return new EncodedImageBuffer(new EncodedImageData { ByteArray = bitmap }, width, height);
			});
		}

		public static DrawSizeI MeasureCharacter(Wrapper wrapper, char character, DrawTypeface typeface, int font_size)
		{
			// Measuring renders and caches the glyph, so the size is the bitmap's size, including
			// whatever padding the renderer adds.
			var image_buffer = GetCharacter(wrapper, character, typeface, font_size);
			return new DrawSizeI(image_buffer.Width, image_buffer.Height);
		}

		public static void DrawCharacter(Wrapper wrapper, ImageBuffer buffer, DrawPointI offset, DrawRectI? clip_area_nullable,
			char character, DrawTypeface typeface, int font_size, DrawColor font_color)
		{
			int width, height;
			byte[] data;

			width = buffer.Width;
			height = buffer.Height;
			data = buffer.Data.ByteArray;

			// Without a clip rectangle the whole buffer is drawable; the clip's right and bottom
			// edges are treated as inclusive.
			var clip_area = clip_area_nullable ?? new DrawRectI(0, 0, width, height);

			var one_character = GetCharacter(wrapper, character, typeface, font_size);
			var character_data = one_character.Data.ByteArray;
			var character_width = one_character.Width;
			var character_height = one_character.Height;

			var clip_left = clip_area.Left;
			var clip_right = clip_area.Right;
			var clip_top = clip_area.Top;
			var clip_bottom = clip_area.Bottom;

			var draw_start_x = offset.X;
			var draw_start_y = offset.Y;
			// The loop starts past glyph pixels that lie left of or above the clip, e.g. offset.X
			// -3 with clip left 0 starts at glyph column 3.
			var min_loop_x = Math.Max(0, clip_left - draw_start_x);
			var max_x = clip_right - draw_start_x;
			var min_loop_y = Math.Max(0, clip_top - draw_start_y);
			var max_y = clip_bottom - draw_start_y;

			var font_red = font_color.Red;
			var font_green = font_color.Green;
			var font_blue = font_color.Blue;

			for (int i = min_loop_x; i < width && i < character_width && i <= max_x; i++)
			{
				for (int j = min_loop_y; j < height && j < character_height && j <= max_y; j++)
				{
					var target_x = i + draw_start_x;
					var target_y = j + draw_start_y;

					// The loop bounds compare glyph coordinates against the buffer size, so each
					// target pixel is still checked against the clip and buffer edges.
					if ((target_x < clip_left) || (target_x > clip_right) || (target_x >= width) || (target_y < clip_top) || (target_y > clip_bottom) || (target_y >= height))
						continue;

					var font_value = character_data[j * character_width + i];
					if (font_value != 0)
					{
						// Buffer pixels are four bytes in blue, green, red, alpha order;
						// DrawColor.With receives them by reference, together with the glyph
						// value, and updates the buffer in place.
						var pixel = ((target_y * width + target_x) * 4);
						ref byte b = ref data[pixel];
						ref byte g = ref data[pixel + 1];
						ref byte r = ref data[pixel + 2];
						ref byte a = ref data[pixel + 3];

						DrawColor.With(ref r, ref g, ref b, ref a, font_red, font_green, font_blue, font_value);
					}
				}
			}
		}

		public static void DrawText(Wrapper wrapper, int buffer_width, int buffer_height, DrawPointI offset, DrawSizeI? max_size_nullable,
			string text, DrawTypeface typeface, int font_size, DrawColor font_color, LineBreakMode line_break_mode, TextAlignment alignment_horizontal, DrawCharacterDelegate draw_character)
		{
			// Offsets outside the buffer draw nothing.
			if (offset.X > buffer_width || offset.Y > buffer_height || offset.X < 0 || offset.Y < 0)
				return;

			DrawSizeI max_size;

			if (max_size_nullable.HasValue)
			{
				var mmax_size = max_size_nullable.GetValueOrDefault();
				// The available area is the space left between the offset and the buffer edge,
				// further limited by max size when it is given.
				max_size = new DrawSizeI(Math.Min(buffer_width - offset.X, mmax_size.Width), Math.Min(buffer_height - offset.Y, mmax_size.Height));
			}
			else
				max_size = new DrawSizeI(buffer_width - offset.X, buffer_height - offset.Y);

			_makeLayout(wrapper, text, typeface, font_size, max_size, line_break_mode, alignment_horizontal, layout_entry =>
			{
				// Layout boxes are relative to the text origin, so each one is shifted by the
				// offset before drawing.
				draw_character(offset + layout_entry.Box.Location, layout_entry.Character, typeface, font_size, font_color);
			});
		}

		#endregion

		#region nested types

		/// <summary>
		/// One placed character and its box, relative to the text origin.
		/// </summary>
		private class LayoutEntry
		{
			public char Character;
			public DrawRectI Box;
		}

		#endregion

		#region avoid alloc logic

		/// <summary>
		/// Scratch array of character sizes reused across layouts; it grows to the text length plus
		/// 100 when a text is longer.
		/// </summary>
		private static DrawSizeI[] _avoid_alloc_character_sizes = new DrawSizeI[1000];

		#endregion

		private static void _makeLayout(Wrapper wrapper, string text, DrawTypeface typeface, int font_size, DrawSizeI max_size, LineBreakMode line_break_mode, TextAlignment alignment_horizontal,
			Action<LayoutEntry> out_callback)
		{
			var chars = text.ToCharArray();
			// Carriage returns are removed so that CRLF line ends act as a single newline.
			if (chars.Any(c => c == '\r'))
				chars = chars.Where(c => c != '\r').ToArray();

			var wrap_chars = line_break_mode.IsAny(LineBreakMode.CharacterWrap, LineBreakMode.WordWrap);

			DrawRectI current_box = default;
			if (_avoid_alloc_character_sizes.Length < chars.Length)
				_avoid_alloc_character_sizes = new DrawSizeI[chars.Length + 100];
			var sizes = _avoid_alloc_character_sizes;

			for (int i = 0; i < chars.Length; i++)
				sizes[i] = PrimitiveFontRendering.MeasureCharacter(wrapper, chars[i], typeface, font_size);

			for (int current_char_index = 0; current_char_index < chars.Length; current_char_index++)
			{
				var current_char = chars[current_char_index];
				var current_size = sizes[current_char_index];

				if (current_char == ' ')
				{
					// A space advances by font_size pixels rather than a measured width and emits
					// no entry; e.g. at size 10, after a 6-pixel glyph the next one starts at x
					// 16.
					current_box.Offset(font_size, 0);

					if (line_break_mode == LineBreakMode.WordWrap)
					{
						var sizes_until_next_space = 0;
						for (int i = current_char_index + 1; i < chars.Length; i++)
						{
							var next_char = chars[i];
							var next_size = sizes[i];

							if (char.IsWhiteSpace(next_char))
								break;
							sizes_until_next_space += next_size.Width;
						}

						// Word wrap moves to a new empty line at the current bottom when the space
						// plus the following word would pass the maximum width.
						if ((current_box.Right + sizes_until_next_space) > max_size.Width)
							current_box = DrawRectI.Create(0, current_box.Bottom, 0, 0);
					}
				}
				else if (current_char == '\n')
					current_box = DrawRectI.Create(0, current_box.Bottom, 0, current_box.Height);
				else
				{
					DrawRectI new_char_box;
					// The first placed character starts at the origin. Later ones go right of the
					// previous box on its top, or to a new line at its bottom when wrapping is on
					// and the width would be exceeded.
					if (current_box == default)
						new_char_box = DrawRectI.Create(0, 0, current_size.Width, current_size.Height);
					else if (((current_box.Right + current_size.Width) > max_size.Width) && wrap_chars)
						new_char_box = DrawRectI.Create(0, current_box.Bottom, current_size.Width, current_size.Height);
					else
						new_char_box = DrawRectI.Create(current_box.Right, current_box.Top, current_size.Width, current_size.Height);

					out_callback(new LayoutEntry { Character = current_char, Box = new_char_box });

					current_box = new_char_box;
				}
			}
		}
	}
}
