/*
 * Implements the drawing interface on top of one Skia surface and its canvas, turning the
 * program's points, rects, paths and colours into Skia calls. Shape methods skip the Skia call
 * when the colour is the default value or fully transparent. Save, Restore and ClipRect pass
 * straight to the Skia canvas, so clips stack and unwind in save-restore order.
 */
using ALVITIA.Forms;
using Rectangle = System.Drawing.Rectangle;
using System;
using System.Drawing;
using System.Linq;
using Xamarin.Forms;

namespace ALVITIA.Skia.Native
{
	public sealed class NativeSkiaCanvas : ICanvas
	{
		private readonly int _surface_width;
		private readonly int _surface_height;

		/// <summary>
		/// The surface is kept alongside its canvas because copying onto another canvas and taking
		/// snapshots work on the surface, not the canvas.
		/// </summary>
		private readonly SkiaSharp.SKSurface _surface;
		private readonly SkiaSharp.SKCanvas _canvas;

		public NativeSkiaCanvas(int surface_width, int surface_height, SkiaSharp.SKSurface surface)
		{
			_surface_width = surface_width;
			_surface_height = surface_height;
			_surface = surface;
			_canvas = surface.Canvas;
		}

		public void DrawText(string text, DrawPoint p, DrawSize? max_size, TextPaint paint, LineBreakMode line_break_mode, TextAlignment alignment_horizontal)
		{
			// Draws the whole string with no shaping; line break mode and alignment are ignored
			// here. p is the top left of the text's area, as the managed canvas draws it; Skia draws
			// at the baseline, which is centred in max_size's height as the glyph renderer centres a
			// character in its cell (without max_size, one ascent below p).
			var skia_paint = paint.GetUnshapedTextPaint();
			var metrics = skia_paint.FontMetrics;
			var height = max_size?.Height ?? metrics.Descent - metrics.Ascent;

			// Skia's ascent is negative: with ascent -12, descent 4 and no max_size, height is 16
			// and the baseline is p.Y + (16 - 4 + 12) / 2 = p.Y + 12; with a max_size 30 high it
			// is p.Y + 19.
			_canvas.DrawText(text, p.X, p.Y + (height - metrics.Descent - metrics.Ascent) / 2, skia_paint);
		}

		public void Clear(DrawColor color)
		{
			_canvas.Clear(color.ToSkia());
		}

		public void DrawRectFill(DrawRect rect, DrawColor color)
		{
			// A default or zero-alpha colour draws nothing, so callers may pass either to mean no
			// fill.
			if (color != default && color.Alpha != 0)
			{
				var skia_paint = SkiaHelper.GetFillPaint(color);

				_canvas.DrawRect(rect.ToSkia(), skia_paint);
			}
		}

		public void DrawRectStroke(DrawRect rect, DrawColor color, float stroke_width, bool antialias)
		{
			// Besides an invisible colour, a zero stroke width is skipped here; the other stroke
			// methods do not check the width.
			if (color != default && color.Alpha != 0 && stroke_width != 0)
			{
				var skia_paint = SkiaHelper.GetStrokePaint(color, stroke_width, antialias);

				_canvas.DrawRect(rect.ToSkia(), skia_paint);
			}
		}

		public void DrawCircleFill(DrawPoint center, float radius, DrawColor color)
		{
			if (color != default && color.Alpha != 0)
			{
				var skia_paint = SkiaHelper.GetFillPaint(color, antialias: true);

				_canvas.DrawCircle(center.ToSkia(), radius, skia_paint);
			}
		}

		public void DrawCircleStroke(DrawPoint center, float radius, DrawColor color, float stroke_width, bool antialias)
		{
			if (color != default && color.Alpha != 0)
			{
				var skia_paint = SkiaHelper.GetStrokePaint(color, stroke_width, antialias);

				_canvas.DrawCircle(center.ToSkia(), radius, skia_paint);
			}
		}

		public void DrawPathFill(DrawPath path, DrawColor color, bool antialias = true)
		{
			if (color != default && color.Alpha != 0)
			{
				using var skia_path = path.ToSkia();
				var skia_paint = SkiaHelper.GetFillPaint(color, antialias);

				_canvas.DrawPath(skia_path, skia_paint);
			}
		}

		public void DrawPathStroke(DrawPath path, DrawColor color, float stroke_width = 1, bool antialias = true)
		{
			if (color != default && color.Alpha != 0)
			{
				using var skia_path = path.ToSkia();
				var skia_paint = SkiaHelper.GetStrokePaint(color, stroke_width, antialias);

				_canvas.DrawPath(skia_path, skia_paint);
			}
		}

		public void DrawRoundRectFill(DrawRect rect, DrawSize r, DrawColor color)
		{
			if (color != default && color.Alpha != 0)
			{
				var skia_paint = SkiaHelper.GetFillPaint(color, antialias: true);

				_canvas.DrawRoundRect(rect.ToSkia(), r.ToSkia(), skia_paint);
			}
		}

		public void DrawRoundRectStroke(DrawRect rect, DrawSize r, DrawColor color, float stroke_width = 1, bool antialias = false)
		{
			if (color != default && color.Alpha != 0)
			{
				var skia_stroke = SkiaHelper.GetStrokePaint(color, stroke_width, antialias);

				_canvas.DrawRoundRect(rect.ToSkia(), r.ToSkia(), skia_stroke);
			}

		}

		public void DrawLineStroke(DrawPoint p1, DrawPoint p2, DrawColor color, float stroke_width = 1, bool antialias = false)
		{
			if (color != default && color.Alpha != 0)
			{
				var skia_stroke = SkiaHelper.GetStrokePaint(color, stroke_width, antialias, SkiaSharp.SKStrokeCap.Round);

				_canvas.DrawLine(p1.ToSkia(), p2.ToSkia(), skia_stroke);
			}
		}

		public void DrawIcon(Wrapper wrapper, DrawRect bounds, string glyph, DrawColor color, float size, string font_name)
		{
			// The glyph is drawn at 70% of size and its first character is measured, so glyph must
			// not be empty.
			var text_paint = new TextPaint(wrapper, color, size * 0.7, new DrawTypeface(font_name));
			var text_size = text_paint.MeasureCharacter(glyph[0]);

			// Shifted left by 12% of size and centred on the measured width; the baseline sits
			// above the bottom by half the height left over after 0.7 × size. With size 20, 30 ×
			// 30 bounds at the origin and a 14 wide glyph, the point is (-2.4 + 8, 30 - 8) = (5.6,
			// 22).
			var text_point = new DrawPoint
			(
				bounds.Left + size * -0.12f + Math.Max(0, bounds.Width - text_size.Width) / 2,
				bounds.Bottom - Math.Max(0, bounds.Height - size * 0.7f) / 2
			);

			_canvas.DrawText(glyph, text_point.ToSkia(), text_paint.GetUnshapedTextPaint());
		}

		public IDrawImageFactory GetImageFactory() => new NativeSkiaImageFactory();

		public void Save() => _canvas.Save();
		public void Restore() => _canvas.Restore();

		public void ClipRect(DrawRect rect)
		{
			// Intersects with the current clip, so a nested clip can only shrink the drawable area
			// until Restore.
			_canvas.ClipRect(rect.ToSkia(), SkiaSharp.SKClipOperation.Intersect);
		}

		public void DrawToCanvas(ICanvas canvas, DrawPoint point)
		{
			// Copies this surface onto the other canvas with its top-left at point; a target that
			// is not a native Skia canvas is left unchanged.
			if (canvas is NativeSkiaCanvas skia_canvas)
				_surface.Draw(skia_canvas._canvas, point.X, point.Y, default);
		}

		public void DrawImage(DrawImage image, DrawRect bounds)
		{
		}

		/// <summary>
		/// The snapshot is a new image of what has been drawn so far; later drawing on this canvas
		/// does not change it.
		/// </summary>
		public DrawImage Snapshot() => new NativeSkiaImage(new NativeSkiaImageFactory(), _surface.Snapshot());
	}
}
