/*
 * Scrolls content that is wider than its view. It keeps a pixel offset and that offset's fraction
 * of the scrollable range. It reserves a strip at the bottom of the child bounds for a scrollbar
 * and shifts the child bounds left by the offset. It also draws the bar and turns drags on the
 * strip into offset changes. The bar exists only when it is allowed and the content is wider than
 * the view; otherwise the methods after SetBounds return early. ApplyScrollbarMargin records the
 * strip that DrawScrollBar and HandleMouseDragStart use. DrawScrollBar sets the scale that drag
 * moves use, so drags depend on an earlier draw.
 */
using System;
using ALVITIA.Forms;

namespace ALVITIA.Skia
{
    public sealed class SkiaScrollHorizontal
    {
        private readonly SkiaBaseRenderer _renderer;
        private readonly bool _is_scrollbar_allowed;

        private DrawRect _view_bounds;
        private float _content_width;
        private double _scroll_offset;
        private double _scroll_offset_percent;

        private double _scroll_offset_drag_origin;
        private double _scrollbar_drag_scale;
        private bool _is_dragging;

        private DrawRect _scrollbar_area_bounds;
        private bool _is_hovering_over_scrollbar;

        private static readonly int SCROLLBAR_HEIGHT = 15;
        private static readonly int SCROLLBAR_PADDING = 1;

        public SkiaScrollHorizontal(SkiaBaseRenderer renderer, bool is_scrollbar_allowed)
        {
            _renderer = renderer;
            _is_scrollbar_allowed = is_scrollbar_allowed;
        }

        /// <summary>
        /// Checked again on every call, so it follows the latest SetBounds values.
        /// </summary>
        private bool _is_scrollbar_drawn => _is_scrollbar_allowed && _content_width > _view_bounds.Width;

        public void ApplyScrollbarMargin(ref DrawRect child_bounds)
        {
            if (_is_scrollbar_drawn)
            {
                // Removes SCROLLBAR_HEIGHT + SCROLLBAR_PADDING = 16 px from the bottom of the
                // child. The strip then covers exactly those 16 px below the new bottom edge.
                child_bounds.Bottom -= SCROLLBAR_HEIGHT + SCROLLBAR_PADDING;

                _scrollbar_area_bounds = new DrawRect(
                    child_bounds.Left,
                    child_bounds.Bottom,
                    child_bounds.Right,
                    child_bounds.Bottom + SCROLLBAR_HEIGHT + SCROLLBAR_PADDING);
            }
        }

        public void ApplyScrollOffset(ref DrawRect child_bounds)
        {
            if (_is_scrollbar_drawn)
            {
                // The offset is applied only while the bar is drawn; otherwise the content stays
                // unshifted whatever the stored offset is.
                child_bounds.Left -= (float)_scroll_offset;
                child_bounds.Right -= (float)_scroll_offset;
            }
        }

        public void SetBounds(DrawRect view_bounds, float content_width)
        {
            _view_bounds = view_bounds;
            _content_width = content_width;

            _calculateOffset();
        }

        private void _calculateOffset()
        {
            // Example: content 1000, view 400 gives the range 0..600. A stored offset of 900
            // becomes 600, and the fraction becomes 600/600 = 1.
            _scroll_offset = (float)_scroll_offset.Clamp(0d, (double)(_content_width - _view_bounds.Width));
            _scroll_offset_percent =  _scroll_offset / (_content_width - _view_bounds.Width);
        }

        public void DrawScrollBar(ICanvas canvas)
        {
            if (!_is_scrollbar_drawn)
            {
                return;
            }

            var scrollbar_area_bounds = _scrollbar_area_bounds;

            var scrollbar_x = scrollbar_area_bounds.Left;
            var scrollbar_y = scrollbar_area_bounds.Top + SCROLLBAR_PADDING;
            var scrollbar_y2 = scrollbar_area_bounds.Bottom;
            // Example: strip 400 wide, view 400, content 1000 gives a thumb 160 wide and a travel
            // of 240. At fraction 0.5 the thumb starts 120 px from the left. The drag scale
            // becomes 600/240 = 2.5 content pixels per pointer pixel.
            var scrollbar_width = (scrollbar_area_bounds.Width * _view_bounds.Width / _content_width);
            var scrollbar_max_move = scrollbar_area_bounds.Width - scrollbar_width;

            scrollbar_x = scrollbar_x + scrollbar_max_move * (float)_scroll_offset_percent;

            _scrollbar_drag_scale = (_content_width - _view_bounds.Width) / scrollbar_max_move;

            var scrollbar_bounds = new DrawRect(
                scrollbar_x,
                scrollbar_y,
                scrollbar_x + scrollbar_width,
                scrollbar_y2);
            // Shrinks the thumb by 2 px on every side, so it sits inside the strip's border.
            scrollbar_bounds.Inflate(-2, -2);
            canvas.DrawRectFill(scrollbar_area_bounds, HardcodedStyles.ColorScrollbarAreaBackground);
            canvas.DrawRectFill(scrollbar_bounds, _is_hovering_over_scrollbar ? HardcodedStyles.ColorScrollbarBackgroundHighlight : HardcodedStyles.ColorScrollbarBackgroundNormal);
            canvas.DrawRectStroke(scrollbar_area_bounds, HardcodedStyles.ColorScrollbarAreaBorderNormal);
        }

        internal bool HandleMouseDragStart(DrawPoint p)
        {
            if (!_is_scrollbar_drawn)
            {
                return false;
            }

            // A drag starts only when the press point is inside the strip. The offset at that
            // moment becomes the origin for later moves.
            if (_scrollbar_area_bounds.Contains(p))
            {
                _is_dragging = true;
                _scroll_offset_drag_origin = _scroll_offset;
            }

            return _is_dragging;
        }

        internal bool HandleMouseDragMove(SkiaDragEventArgs e)
        {
            if (!_is_scrollbar_drawn)
            {
                return false;
            }

            if (!_is_dragging)
            {
                return false;
            }

            // The offset is computed from the drag origin plus the total pointer movement, not the
            // last step, so rounding does not build up. Example: origin 100, a 40 px move at scale
            // 2.5 gives 200, which is then clamped by _calculateOffset.
            _scroll_offset = _scroll_offset_drag_origin + e.DiffOrigin.Width * _scrollbar_drag_scale;
            _calculateOffset();
            return true;
        }

        internal bool HandleMouseDragStop(SkiaDragEventArgs e)
        {
            if (!_is_scrollbar_drawn)
            {
                return false;
            }

            if (!_is_dragging)
            {
                return false;
            }

            _scroll_offset = _scroll_offset_drag_origin + e.DiffOrigin.Width * _scrollbar_drag_scale;
            _calculateOffset();
            _is_dragging = false;
            return true;
        }

        internal void HandleMouseDragCancel(SkiaDragEventArgs e)
        {
            if (!_is_scrollbar_drawn)
            {
                return;
            }

            if (!_is_dragging)
            {
                return;
            }

            // Cancel only ends the drag; the offset keeps the value from the last move and is not
            // reset to the origin.
            _is_dragging = false;
        }

        internal void HandleHover(DrawPoint p, bool value)
        {
            if (!_is_scrollbar_drawn)
            {
                return;
            }

            // The hover flag is true only when the point is inside the strip and value is true.
            if (_scrollbar_area_bounds.Contains(p))
            {
                _is_hovering_over_scrollbar = value;
            }
            else
            {
                _is_hovering_over_scrollbar = false;
            }
        }
    }
}
