/*
 * A software rasterizer that draws straight into the pixel arrays of an ImageBuffer. Rectangle and
 * text coordinates are clamped to the canvas and to the current clip rectangle. Rectangles are
 * filled or stroked pixel by pixel, and round rectangles fall back to plain ones. Text and icons
 * go through PrimitiveFontRendering, which writes glyphs into the same buffer. Save and Restore
 * push and pop the clip state on an immutable stack. When logging is on, clear, clip, save,
 * restore and rectangle calls append a message to the canvas's list.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Runtime.CompilerServices;
using ALVITIA.Forms;
using SkiaSharp;
using Xamarin.Forms;
using XColor = Xamarin.Forms.Color;
using XLine = System.ValueTuple<int, int, int, int>;

namespace ALVITIA.Skia.Managed
{
	public sealed class ManagedCanvas : ICanvas
	{
		private readonly Wrapper _wrapper;
		private ManagedSurface _surface;
		private ImageBuffer _canvas_buffer;
		private int _canvas_width;
		private int _canvas_height;
		/// <summary>
		/// Pixels are indexed as y * _canvas_width + x, and only the first width × height entries
		/// belong to the canvas.
		/// </summary>
		private DrawColor[] _canvas_colorarray;
		/// <summary>
		/// These are the same pixels seen as bytes, four per pixel, and DrawRectFill copies whole
		/// rows through this array.
		/// </summary>
		private byte[] _canvas_bytearray;
		private ManagedCanvasState _state;
		private int _logs_indent = 0;
		/// <summary>
		/// Save pushes the current state here and Restore pops it back, so a clip set between the
		/// two calls is undone.
		/// </summary>
		private ImmutableStack<ManagedCanvasState> _saved_states = ImmutableStack<ManagedCanvasState>.Empty;
		private List<string> _logs = new List<string>();

		private static bool _logs_enabled = false;
		private static List<string> _logs_static = new List<string>();

		public ManagedCanvas (Wrapper wrapper, ManagedSurface surface, int canvas_width, int canvas_height, ImageBuffer buffer)
		{
			_wrapper = wrapper;
			_surface = surface;
			_canvas_buffer = buffer;
			_canvas_width = canvas_width;
			_canvas_height = canvas_height;
			_canvas_colorarray = buffer.Data.ColorArray;
			_canvas_bytearray = buffer.Data.ByteArray;
			// Points the static log list at this canvas's list, so GetLogsStatic reports the most
			// recently constructed canvas.
			_logs_static = _logs;
		}

		public static bool LogsEnabled
		{
			get
			{
				return _logs_enabled;
			}
			set
			{
				_logs_enabled = value;
			}
		}

		/// <summary>
		/// Truncates x toward zero and clamps it to the inclusive column range of the canvas,
		/// narrowed by the clip rect when one is set. For example, with width 100, clip Left 10.5
		/// and Right 50.7 give the range 10..50, so x = -3 becomes 10 and x = 75.9 becomes 50.
		/// </summary>
		private int _sanitizeX (float x)
		{
			var clip_left = 0;
			var clip_right = _canvas_width-1;
			if (_state.IsClipped) {
				clip_left = (int)Math.Max (clip_left, _state.ClipRect.Left);
				clip_right = (int)Math.Min(clip_right, _state.ClipRect.Right);
			}
			
			var xi = (int)x;
			if (xi < clip_left) {
				return clip_left;
			}
			if (xi > clip_right) {
				return clip_right;
			}
			return xi;
		}

		/// <summary>
		/// Clamps rows the same way _sanitizeX clamps columns, using the canvas height and the
		/// clip's Top and Bottom.
		/// </summary>
		private int _sanitizeY (float y)
		{
			var clip_top = 0;
			var clip_bottom = _canvas_height-1;
			if (_state.IsClipped) {
				clip_top = (int)Math.Max (clip_top, _state.ClipRect.Top);
				clip_bottom = (int)Math.Min(clip_bottom, _state.ClipRect.Bottom);
			}

			var yi = (int)y;
			if (yi < clip_top) {
				return clip_top;
			}
			if (yi > clip_bottom) {
				return clip_bottom;
			}
			return yi;
		}


		public void Restore()
		{
			_log(() => $"restore");
			_logs_indent--;
			// ImmutableStack.Pop throws InvalidOperationException when no matching Save came
			// before.
			_saved_states = _saved_states.Pop(out _state);
		}

		public void Save()
		{
			_log(() => $"save");
			_logs_indent++;
			_saved_states = _saved_states.Push(_state);
		}

		public void Clear(DrawColor color)
		{
			_log(() => $"clear: {color}");
			var len = _canvas_width * _canvas_height;
			// Only width × height entries are filled, and any extra length of the array is left
			// untouched.
			_canvas_colorarray.Fill(color, 0, len);
		}

		public void ClipRect(DrawRect rect)
		{
			_log(() => $"clip rect: {rect}");
			// A new clip replaces the previous one rather than intersecting with it.
			_state.IsClipped = true;
			_state.ClipRect = rect;
		}

		public void DrawCircleFill(DrawPoint center, float radius, DrawColor color)
		{

		}

		public void DrawCircleStroke(DrawPoint center, float radius, DrawColor color, float stroke_width = 1, bool antialias = false)
		{

		}

		public void DrawLineStroke(DrawPoint p1, DrawPoint p2, DrawColor color, float stroke_width = 1, bool antialias = false)
		{

		}

		public void DrawPathFill(DrawPath path, DrawColor color, bool antialias = true)
		{

		}

		public void DrawPathStroke(DrawPath path, DrawColor color, float stroke_width = 1, bool antialias = true)
		{

		}

		public void DrawRectFill(DrawRect rect, DrawColor color)
		{
			// A default color is treated as nothing to draw.
			if (color == default) {
				return;
			}

			_log(() => $"draw rect fill: {rect}, {color}");
			var left = _sanitizeX(rect.Left);
			var right = _sanitizeX(rect.Right);
			var top = _sanitizeY(rect.Top);
			var bottom = _sanitizeY(rect.Bottom);
			// Edges are inclusive, but a rect clamped to a single column or row is skipped. For
			// example, Left 5 and Right 5.9 both truncate to 5, so nothing is drawn.
			if (left==right || top==bottom) {
				return;
			}
			
			// Opaque colors overwrite the pixels. The top row is written pixel by pixel, then
			// copied as (right - left + 1) × 4 bytes to each lower row; left 2 and right 5 give 16
			// bytes per row. This relies on the color and byte arrays addressing the same pixels.
			if (color.Alpha==255) {
				for (var x=left; x<=right; x++) {
					var index = top * _canvas_width + x;
					_canvas_colorarray[index] = color;
				}
				for (var y=top+1; y<=bottom; y++) {
					Array.Copy(_canvas_bytearray, (top * _canvas_width + left)*4, _canvas_bytearray, (y * _canvas_width + left)*4, (right - left + 1)*4);
				}
				return;
			}

			// Translucent colors are blended into each existing pixel with With.
			for (var y=top; y<=bottom; y++) {
				for (var x=left; x<=right; x++) {
					var index = y * _canvas_width + x;
					_canvas_colorarray[index] = _canvas_colorarray[index].With(color);
				}
			}
		}

		public void DrawRectStroke(DrawRect rect, DrawColor color, float stroke_width = 1, bool antialias = false)
		{
			if (color == default) {
				return;
			}

			_log(() => $"draw rect stroke: {rect}, {color}, {stroke_width}, {antialias}");
			// stroke_width and antialias are only logged, and the outline is always one pixel
			// wide.
			var left = _sanitizeX(rect.Left);
			var right = _sanitizeX(rect.Right);
			var top = _sanitizeY(rect.Top);
			var bottom = _sanitizeY(rect.Bottom);
			if (left==right || top==bottom) {
				return;
			}

			var x = left;
			var y = top;
			for (; x<=right; x++) {
				var i = y * _canvas_width + x;
				_canvas_colorarray[i] = _canvas_colorarray[i].With(color);
			}
			// The bottom and right edges are drawn at bottom - 1 and right - 1, one pixel inside
			// the clamped rect.
			y = bottom - 1;
			x = left;
			for (; x<=right; x++) {
				var i = y * _canvas_width + x;
				_canvas_colorarray[i] = _canvas_colorarray[i].With(color);
			}
			x = left;
			y = top;
			for (; y<=bottom; y++) {
				var i = y * _canvas_width + x;
				_canvas_colorarray[i] = _canvas_colorarray[i].With(color);
			}
			x = right - 1;
			y = top;
			for (; y<=bottom; y++) {
				var i = y * _canvas_width + x;
				_canvas_colorarray[i] = _canvas_colorarray[i].With(color);
			}
		}

		public void DrawRoundRectFill(DrawRect rect, DrawSize r, DrawColor color)
		{
			// The corner radius is ignored, so round rects draw as plain rects.
			DrawRectFill(rect, color);
		}

		public void DrawRoundRectStroke(DrawRect rect, DrawSize r, DrawColor color, float stroke_width = 1, bool antialias = false)
		{
			DrawRectStroke(rect, color, stroke_width, antialias);
		}

		public void DrawText(string text, DrawPoint p, DrawSize? max_size, TextPaint paint, LineBreakMode line_break_mode, TextAlignment alignment_horizontal)
		{
			// The text area starts at p and spans max_size, or the full canvas size when none is
			// given, and is clamped like a rectangle.
			var left = _sanitizeX(p.X);
			var top = _sanitizeY(p.Y);
			var right = _sanitizeX(p.X + (max_size?.Width ?? _canvas_width));
			var bottom = _sanitizeY(p.Y + (max_size?.Height ?? _canvas_height));
			var clip_area = new DrawRectI(left, top, right, bottom);
			// PrimitiveFontRendering lays out the text and calls back once per character, and each
			// character is drawn into the canvas buffer limited to clip_area.
			PrimitiveFontRendering.DrawText(_wrapper, _canvas_width, _canvas_height, new DrawPointI(left, top), new DrawSizeI(right - left, bottom - top), text, paint.Typeface, (int)paint.FontSize, paint.Color, line_break_mode, alignment_horizontal, (DrawPointI offset, char character, DrawTypeface typeface, int font_size, DrawColor font_color) => {
				PrimitiveFontRendering.DrawCharacter(_wrapper, _canvas_buffer, offset, clip_area, character, typeface, font_size, font_color);
			});
		}

		public void DrawIcon(Wrapper wrapper, DrawRect bounds, string glyph, DrawColor color, float size, string font_name)
		{
			// The glyph is rendered at 70% of size. The paint uses the wrapper passed in, while
			// drawing uses the canvas's own wrapper.
			var paint = new TextPaint(wrapper, color, size*0.7, new DrawTypeface(font_name));
			var size_glyph = paint.MeasureCharacter(glyph[0]);
			// Centers the first character of glyph in bounds, pinning it to the left or top edge
			// when the glyph is larger. A bound 40 wide with a glyph 10 wide puts it 15 pixels in.
			// glyph must not be empty.
			var startpos = new DrawPoint(bounds.Left + Math.Max(0f, bounds.Width-size_glyph.Width)/2, bounds.Top + Math.Max(0f, bounds.Height-size_glyph.Height)/2);
			PrimitiveFontRendering.DrawCharacter(_wrapper, _canvas_buffer, new DrawPointI((int)startpos.X, (int)startpos.Y), null, glyph[0], paint.Typeface, (int)paint.FontSize, paint.Color);
		}

		public IDrawImageFactory GetImageFactory()
		{
			// Each call returns a new factory.
			return new ManagedImageFactory();
		}

		public void DrawToCanvas(ICanvas canvas, DrawPoint point) { }

		public void DrawImage(DrawImage image, DrawRect bounds)
		{
		}

		public DrawImage Snapshot()
		{
			throw new Exception();
		}

		/// <summary>
		/// Taking a Func means the message is built only when logging is on.
		/// </summary>
		private void _log (Func<string> s)
		{
			if (_logs_enabled) {
				_logs.Add(s());
			}
		}

		internal ImmutableArray<string> GetLogs ()
		{
			// Returns a copy, so later log entries do not change it.
			return ImmutableArray.ToImmutableArray(_logs);
		}

		internal static ImmutableArray<string> GetLogsStatic ()
		{
			return ImmutableArray.ToImmutableArray(_logs_static);
		}
	}
}
