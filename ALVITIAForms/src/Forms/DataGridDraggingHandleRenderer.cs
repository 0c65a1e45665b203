/*
 * Resizes a column by dragging. The drag start records the column width. Each move or stop applies
 * that width plus the horizontal offset from the drag origin, and row bounds are recomputed only
 * when the new width is accepted. Hovering switches the mouse cursor to a hand.
 */
using System.Collections.Immutable;
using ALVITIA.Skia;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	public sealed class DataGridDraggingHandleRenderer : SkiaModelRenderer<DataGridDraggingHandle>
	{
		/// <summary>
		/// This is the width captured at drag start. Each move adds the total offset from the
		/// origin to it, not a per-move delta; e.g. width 100 and an offset of 25.8 give 100 + 25 =
		/// 125, because the cast truncates.
		/// </summary>
		private int _initial_width;

		public DataGridDraggingHandleRenderer(SkiaPlatform platform, DataGridDraggingHandle element) : base(platform, element)
		{
		}


		protected override bool _canHitTest(HitTestPurposeKind purpose)
		{
			switch (purpose)
			{
				case HitTestPurposeKind.BUTTON_LEFT_DRAG:
				case HitTestPurposeKind.HOVER:
				case HitTestPurposeKind.FOCUS_GET:
				case HitTestPurposeKind.FOCUS_REMOVE:
					return true;
				default:
					return false;
			}
		}
		protected override void _handleHover(DrawPoint p, bool value)
		{
			base._handleHover(p, value);

			Wrapper.Get<IMouseService>().SetMouseCursorState(value ? MouseCursorState.HAND_POINT : MouseCursorState.DEFAULT);
		}
		protected override bool _handleMouseDragStart(DrawPoint p)
		{
			_initial_width = Element.HeaderCell.Column.Width;
			return true;
		}
		protected override bool _handleMouseDragMove(SkiaDragEventArgs e)
		{
			// Row layout is recomputed only when SetWidth returns true.
			if (Element.HeaderCell.Column.SetWidth(_initial_width + (int)e.DiffOrigin.Width))
			{
				Element.HeaderCell.GridControl.Rows.CalculateBounds();
			}
			return true;
		}
		protected override bool _handleMouseDragStop(SkiaDragEventArgs e)
		{
			if (Element.HeaderCell.Column.SetWidth(_initial_width + (int)e.DiffOrigin.Width))
			{
				Element.HeaderCell.GridControl.Rows.CalculateBounds();
			}
			return true;
		}
		protected override bool _handleMouseDragCancel(SkiaDragEventArgs p)
		{
			// Cancelling keeps whatever width the last move applied; the initial width is not
			// restored.
			return true;
		}
	}
}
