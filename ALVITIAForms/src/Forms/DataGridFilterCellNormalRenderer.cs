/*
 * Turns a filter cell into an inline text box. A TextEditor bound to the cell handles keys, text
 * input, clicks and drags, while this renderer keeps the editing and focus flags. Editing starts
 * on a left click or on focus and stops on unfocus or removal, and the background turns white
 * while editing.
 */
using System;
using System.Linq;
using ALVITIA.Skia;
using ALVITIA.Skia.Text;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	public sealed class DataGridFilterCellNormalRenderer : DataGridCaptionCellRenderer<DataGridFilterCell>, ITextEditorRenderer
	{
		private readonly TextEditor _editor;

		public DataGridFilterCellNormalRenderer(SkiaPlatform platform, DataGridFilterCell element) : base(platform, element)
		{
			// The cell itself is passed as the editor's text adapter, so text reads, writes and
			// change notices go through the cell.
			_editor = new TextEditor(this, Element, _textpaint_default, LineBreakMode.TailTruncation, true, true);
		}


		protected override Color _getTextColor()
		{
			return HardcodedStyles.ColorDataGridFilterForeground;
		}
		protected override Color _getBorderColor()
		{
			return HardcodedStyles.ColorDataGridFilterBorder;
		}
		protected override void _draw(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
		{
			canvas.Save();
			canvas.ClipRect(bounds);

			// The editor area is the bounds shrunk by 1 on every side and then by PADDING_X on the
			// left and right, while drawing is clipped to the full bounds.
			var bounds2 = bounds;
			bounds2.Inflate(-1, -1);
			var bounds3 = bounds2;
			bounds3.Inflate(-PADDING_X, 0);

			_editor.EnsureSize(bounds3.Size);
			_editor.Draw(canvas, bounds, bounds3.Location);

			canvas.Restore();
		}

		protected override Color _getBackgroundColor()
		{
			var result = base._getBackgroundColor();
			if (_is_editing)
			{
				result = Color.White;
			}
			return result;
		}

		#region ITextEditorRenderer

		DrawSize ITextEditorRenderer.GetTextSize()
		{
			// Reports the size from the previous draw, less PADDING_X on each side.
			return _bounds_previous_draw.Size - new DrawSize(PADDING_X * 2, 0);
		}
		void ITextEditorRenderer.SendScheduleSkiaInvalidation()
		{
			SendScheduleSkiaInvalidation();
		}
		void ITextEditorRenderer.SendUnfocus()
		{
			SendUnfocus();
		}

		#endregion

		#region Input / Events

		protected override bool _checkHitTest(HitTestPurposeKind purpose, DrawPoint p)
		{
			return _bounds_previous_draw.Contains(p);
		}
		protected override bool _canHitTest(HitTestPurposeKind purpose)
		{
			switch (purpose)
			{
				case HitTestPurposeKind.BUTTON_LEFT_DRAG:
					// Drags are hit-testable only when an editor exists, and every other purpose
					// except the wheel is accepted.
					return _editor != null;
				case HitTestPurposeKind.WHEEL:
					return false; // scolling disabled
				default:
					return true;
			}
		}
		protected override bool _handleMouseLeftDown(DrawPoint p)
		{
			// The first click starts editing before the editor receives it, so that same click is
			// already handled in editing mode.
			if (!_is_editing)
			{
				_startEditing();
			}

			_editor?.HandleMouseLeftDown(p);
			return true;
		}
		protected override bool _handleMouseLeftUp(DrawPoint p)
		{
			_editor?.HandleMouseLeftUp(p);
			return true;
		}
		protected override bool _handleMouseDragStart(DrawPoint p)
		{
			return _editor?.HandleMouseDragStart(p) ?? false;
		}
		protected override bool _handleMouseDragMove(SkiaDragEventArgs e)
		{
			return _editor?.HandleMouseDragMove(e) ?? false;
		}
		protected override bool _handleMouseDragCancel(SkiaDragEventArgs e)
		{
			return _editor?.HandleMouseDragCancel(e) ?? false;
		}
		protected override bool _handleMouseDragStop(SkiaDragEventArgs e)
		{
			return _editor?.HandleMouseDragStop(e) ?? false;
		}
		protected override void _onRemoved()
		{
			// Removal ends any active edit through the same path as unfocus.
			_stopEditing();
		}

		private void _startEditing()
		{
			// These guards make start and stop idempotent, so a focus and a click arriving
			// together start the editor only once.
			if (_is_editing)
			{
				return;
			}

			_is_editing = true;
			_has_focus = true;

			_editor.StartEditing();
		}

		private void _stopEditing()
		{
			if (!_is_editing)
			{
				return;
			}

			_editor.StopEditing();
			_is_editing = false;
			_has_focus = false;
		}

		protected override void _handleFocus()
		{
			_startEditing();
		}
		protected override void _handleUnfocus()
		{
			_stopEditing();
		}

		protected override bool _handleKeyDown(SkiaKey key)
		{
			return _editor?.HandleKeyDown(key) ?? false;
		}

		protected override bool _handleKeyUp(SkiaKey key)
		{
			return _editor?.HandleKeyUp(key) ?? false;
		}

		protected override bool _handleTextInput(string text)
		{
			return _editor?.HandleTextInput(text) ?? false;
		}
		#endregion
	}
}
