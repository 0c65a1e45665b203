using Xamarin.Forms;

namespace ALVITIA.Skia
{
	/// <summary>
	/// What a renderer draws on: a native SkiaSharp canvas or the managed software canvas.
	/// </summary>
	public interface ICanvas
	{
		void Clear(DrawColor color);
		void Save();
		void Restore();
		void ClipRect(DrawRect rect);
		void DrawRectFill(DrawRect rect, DrawColor color);
		void DrawRectStroke(DrawRect rect, DrawColor color, float stroke_width = 1, bool antialias = false);
		void DrawRoundRectFill(DrawRect rect, DrawSize r, DrawColor color);
		void DrawRoundRectStroke(DrawRect rect, DrawSize r, DrawColor color, float stroke_width = 1, bool antialias = false);
		void DrawCircleFill(DrawPoint center, float radius, DrawColor color);
		void DrawCircleStroke(DrawPoint center, float radius, DrawColor color, float stroke_width = 1, bool antialias = false);
		void DrawLineStroke(DrawPoint p1, DrawPoint p2, DrawColor color, float stroke_width = 1, bool antialias = false);
		void DrawPathFill(DrawPath path, DrawColor color, bool antialias = true);
		void DrawPathStroke(DrawPath path, DrawColor color, float stroke_width = 1, bool antialias = true);
		void DrawText(string text, DrawPoint p, DrawSize? max_size = null, TextPaint textpaint = null, LineBreakMode line_break_mode = LineBreakMode.NoWrap, TextAlignment alignment_horizontal = TextAlignment.Start);
		void DrawIcon(Wrapper wrapper, DrawRect bounds, string glyph, DrawColor color, float size, string font_name);
		void DrawImage(DrawImage image, DrawRect bounds);
		void DrawToCanvas(ICanvas canvas, DrawPoint point);
		IDrawImageFactory GetImageFactory();
		DrawImage Snapshot();
	}
}
