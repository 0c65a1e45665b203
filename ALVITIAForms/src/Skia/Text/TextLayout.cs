/*
 * Places every node of a text list in layout space once, at construction, then draws the nodes
 * shifted to where the alignment puts the block. Positions are written into the characters and
 * renderable nodes themselves, so drawing uses whichever layout last ran over that list. With a
 * given width and a wrapping mode, characters flow left to right and move to a new line when the
 * next one would pass the width; otherwise everything stays on one line. Draw also times node
 * drawing and logs it about once a second.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Xamarin.Forms;

namespace ALVITIA.Skia.Text
{
   public sealed class TextLayout
	{
		/// <summary>
		/// Shared by all layouts: sw1 runs from the first Draw on, sw2 adds up only the time spent
		/// drawing nodes.
		/// </summary>
		private static Stopwatch sw1 = null;
		private static Stopwatch sw2 = new Stopwatch();
		private static  long nextsecondinms = 0;

		private readonly TextRenderingContext _context;
		private readonly TextCharacterList _text;
		private readonly TextPaint _paint;
		private readonly TextLayoutConstraints _constraints;

		private readonly DrawSize _layout_size;
		private readonly DrawPoint _layout_position;

		public DrawSize ContentSize => _layout_size;
		public TextLayoutConstraints Constraints => _constraints;

		public TextLayout(TextRenderingContext context, TextCharacterList text, TextPaint paint, TextLayoutConstraints constraints)
		{
			_context = context;
			_text = text;
			_paint = paint;
			_constraints = constraints;

			(_layout_size, _layout_position) = _updateLayout(_text, _paint, _constraints);
		}

		public void Draw(ICanvas canvas, DrawPoint location, TextDrawConstraints draw_constraints)
		{
			var origin = location + _layout_position;

			if (sw1 == null)
				sw1 = Stopwatch.StartNew();

			sw2.Start();
			foreach (var (_, node) in _text.EnumerateNodes())
				node.Draw(canvas, origin, draw_constraints);
			sw2.Stop();

			// The first log waits until sw1 has passed zero milliseconds, so the division below
			// never divides by zero.
			if (sw1.ElapsedMilliseconds > nextsecondinms)
			{
				nextsecondinms = sw1.ElapsedMilliseconds + 1000;
				// Integer ratio scaled by 1000: 50 ms of node drawing in 2000 ms elapsed logs 25.
				Log.Debug($"percentage of time text rendering: {1000 * sw2.ElapsedMilliseconds / sw1.ElapsedMilliseconds}");
			}
		}

		private static (DrawSize, DrawPoint) _updateLayout(TextCharacterList text, TextPaint paint, TextLayoutConstraints constraints)
		{
			// Both wrap modes break at whichever character overflows; no word boundaries are
			// looked for.
			bool multiline = constraints.IsWidthSpecified && constraints.LineBreakMode.IsAny(LineBreakMode.WordWrap, LineBreakMode.CharacterWrap);
			DrawSize layout_size;
			DrawPoint layout_position;

			var line_height = paint.GetLineHeight();

			if (multiline)
			{
				var position = DrawPoint.Empty;
				var max_width = position.X;

				foreach (var (_, node) in text.EnumerateNodes())
				{
					if (node.HasCharacter())
					{
						var character = node.GetCharacter();
						if (character is not null)
						{
							var char_size = character.Measurement.Size;
							var char_width = char_size.Width;

							// With width 10 and characters 4 wide, x runs 0, 4, then 8 + 4 > 10
							// sends the third to x 0 on the next line.
							if (position.X + char_width > constraints.Width)
							{
								max_width = Math.Max(max_width, position.X);
								position = new DrawPoint(0, position.Y + line_height);
							}

							var char_rect = DrawRect.Create(position.X, position.Y, char_width, line_height);
							character.SetLayout(new TextCharacterLayout(char_rect));

							position += new DrawSize(char_width, 0);
						}
					}
					else
					{
						// Non-character nodes such as the cursor marker get a rect at the current
						// position but do not advance it, so they never push text along.
						if (node is IRenderableTextNode renderable_node)
						{
							var node_width = renderable_node.GetWidth();
							var node_rect = DrawRect.Create(position.X, position.Y, node_width, line_height);

							renderable_node.SetLayout(new TextCharacterLayout(node_rect), paint);
						}
					}
				}

				// Width is the widest line of the wrapped block, including the final line.
				layout_size = new DrawSize(Math.Max(max_width, position.X), position.Y + line_height);
				layout_position = constraints.ComputePosition(layout_size);
			}
			else
			{
				var position = DrawPoint.Empty;

				foreach (var (_, node) in text.EnumerateNodes())
				{
					if (node.HasCharacter())
					{
						var character = node.GetCharacter();
						if (character is not null)
						{
							var char_size = character.Measurement.Size;
							var char_width = char_size.Width;

							var char_rect = DrawRect.Create(position.X, position.Y, char_width, line_height);
							character.SetLayout(new TextCharacterLayout(char_rect));

							position += new DrawSize(char_width, 0);
						}
					}
					else
					{
						if (node is IRenderableTextNode renderable_node)
						{
							var node_width = renderable_node.GetWidth();
							var node_rect = DrawRect.Create(position.X, position.Y, node_width, line_height);

							renderable_node.SetLayout(new TextCharacterLayout(node_rect), paint);
						}
					}
				}

				// Single-line width is the sum of character widths; the height is one line
				// whatever the box height.
				layout_size = new DrawSize(position.X, position.Y + line_height);
				layout_position = constraints.ComputePosition(layout_size);
			}

			return (layout_size, layout_position);
		}
	}

		/// <summary>
		/// Per-draw cursor settings; the pulse intensity becomes the alpha of the cursor colour.
		/// </summary>
		public sealed class TextDrawConstraints
	{
		public readonly bool IsCursorDrawn;
		public readonly double CursorPulseIntensity;

		public TextDrawConstraints(bool is_cursor_drawn, double cursor_pulse_intensity)
		{
			IsCursorDrawn = is_cursor_drawn;
			CursorPulseIntensity = cursor_pulse_intensity;
		}
	}

	/// <summary>
	/// Width and Height are the box the block is aligned within; IsWidthSpecified decides whether
	/// wrapping can happen.
	/// </summary>
	public sealed class TextLayoutConstraints
	{
		public readonly LineBreakMode LineBreakMode;
		public readonly TextAlignment AlignmentHorizontal;
		public readonly TextAlignment AlignmentVertical;

		public readonly int Width;
		public readonly int Height;

		public readonly bool IsWidthSpecified;
		public readonly bool IsHeightSpecified;

		public TextLayoutConstraints(LineBreakMode line_break_mode, TextAlignment alignment_horizontal, TextAlignment alignment_vertical, int width, int height, bool is_width_specified, bool is_height_specified)
		{
			LineBreakMode = line_break_mode;
			AlignmentHorizontal = alignment_horizontal;
			AlignmentVertical = alignment_vertical;

			Width = width;
			Height = height;

			IsWidthSpecified = is_width_specified;
			IsHeightSpecified = is_height_specified;
		}

		internal DrawPoint ComputePosition(DrawSize layout_size)
		{
			var cw_dst = (float)Width;
			var ch_dst = (float)Height;
			var cw_src = layout_size.Width;
			var ch_src = layout_size.Height;

			// Centre and end offsets are clamped at 0: width 100 with content 60 centres at 20,
			// while content 140 starts at 0 rather than -20.
			var x = AlignmentHorizontal switch
			{
				TextAlignment.Start => 0,
				TextAlignment.Center => Math.Max(0, cw_dst - cw_src) / 2,
				TextAlignment.End => Math.Max(0, cw_dst - cw_src),

				_ => 0
			};

			var y = AlignmentVertical switch
			{
				TextAlignment.Start => 0,
				TextAlignment.Center => Math.Max(0, ch_dst - ch_src) / 2,
				TextAlignment.End => Math.Max(0, ch_dst - ch_src),

				_ => 0
			};

			return new DrawPoint((float)x, (float)y);
		}
	}
}
