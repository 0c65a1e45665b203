namespace ALVITIA.Skia
{
	/// <summary>
	/// Compound drawings made of ICanvas primitives, so every canvas draws them alike.
	/// </summary>
	public static class ICanvasExtensions
	{
		/// <summary>
		/// A box filled with the background colour and outlined in the foreground colour; when
		/// checked, a tick in the foreground colour.
		/// </summary>
		public static void DrawCheckbox(this ICanvas canvas, DrawRect bounds, bool is_checked, DrawColor foreground, DrawColor background)
		{
			canvas.DrawRectFill(bounds, background);
			canvas.DrawRectStroke(bounds, foreground, 1, false);
			if (is_checked)
			{
				var w = bounds.Width;
				var h = bounds.Height;
				var stroke = System.Math.Max(1.5f, w / 8);
				var p1 = new DrawPoint(bounds.Left + w * 0.2f, bounds.Top + h * 0.5f);
				var p2 = new DrawPoint(bounds.Left + w * 0.42f, bounds.Top + h * 0.72f);
				var p3 = new DrawPoint(bounds.Left + w * 0.8f, bounds.Top + h * 0.28f);
				canvas.DrawLineStroke(p1, p2, foreground, stroke, true);
				canvas.DrawLineStroke(p2, p3, foreground, stroke, true);
			}
		}

		/// <summary>
		/// A vertical caret at p, one line of the paint high.
		/// </summary>
		public static void DrawTextCursor(this ICanvas canvas, DrawPoint p, TextPaint paint, DrawColor color)
		{
			canvas.DrawLineStroke(p, new DrawPoint(p.X, p.Y + paint.GetLineHeight()), color, 1, false);
		}
	}
}
