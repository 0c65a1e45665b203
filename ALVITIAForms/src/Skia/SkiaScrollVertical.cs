/*
 * Scrolls content that is taller than its view. The state is a position from 0 at the top to 1 at
 * the bottom, and the content offset is derived from it as y = −position·max(0, content height −
 * view height). Position changes by wheel, by dragging the scrollbar thumb, or by a fling drag of
 * the content, which creates a SkiaAnimation on release. DrawScrollBar computes the thumb geometry
 * and stores the free track height that thumb drags divide by, so thumb dragging depends on an
 * earlier draw. HandleHover sets the flag that HandleMouseDragStart uses to choose thumb drag or
 * fling. Every scroll step schedules an invalidation on the renderer.
 */
using System;
using ALVITIA.Forms;
using Xamarin.Forms;

namespace ALVITIA.Skia
{
    public sealed class SkiaScrollVertical
    {
        private readonly SkiaBaseRenderer _renderer;
        private readonly bool _is_scrollbar_drawn;
        private readonly bool _allow_fling_drag;
        private readonly bool _allow_scrollbar_drag;
        /// <summary>
        /// Set by ApplyScrollbarPadding. When true, the scrollbar and its hover area are shifted
        /// right by the bar width, into the padding added on the parent.
        /// </summary>
        private bool _is_padding_on_parent;

        private DrawRect _view_bounds;
        private DrawSize _content_size;
        private DrawPoint _scroll_offset;
        /// <summary>
        /// _performScroll keeps this in 0..1 by clamping; SetPosition stores its argument
        /// unchecked.
        /// </summary>
        private double _position;

        private static readonly int SCROLLBAR_WIDTH = 20;
        private static readonly int SCROLLBAR_PADDING = 0;
        private static readonly int SCROLLBAR_MIN_HEIGHT = 20;

        private DrawRect _scrollbar_area_bounds;
        private DrawRect _scrollbar_bounds;

        private double _scrollbar_free_height;
        private bool _is_hovering_over_scrollbar;

        private bool _is_dragging_fling;
        private bool _is_dragging_scrollbar;

        private double _drag_scrollbar_origin;

        private SkiaAnimation _animation_fling;

        public SkiaScrollVertical(SkiaBaseRenderer renderer, bool is_scrollbar_drawn, bool allow_fling_drag = true, bool allow_scrollbar_drag = true)
        {
            _renderer = renderer;
            _is_scrollbar_drawn = is_scrollbar_drawn;
            _allow_fling_drag = allow_fling_drag;
            _allow_scrollbar_drag = allow_scrollbar_drag;
        }

        public DrawRect ViewBounds => _view_bounds;

        public DrawSize ContentSize => _content_size;

        public DrawRect ScrollbarAreaBounds => _scrollbar_area_bounds;

        public DrawRect ScrollbarBounds => _scrollbar_bounds;

        /// <summary>
        /// A value outside 0..1 is not clamped and gives an offset beyond the end of the content.
        /// </summary>
        public void SetPosition(double position)
        {
            _position = position;
            _calculateOffset();
        }

        public void SetBounds(DrawRect view_bounds, DrawSize content_size)
        {
            _view_bounds = view_bounds;
            _content_size = content_size;
            _calculateOffset();
        }

        public void ApplyScrollbarMargin(ref Rectangle child_bounds)
        {
            if (_is_scrollbar_drawn)
            {
                child_bounds.Right -= SCROLLBAR_WIDTH + SCROLLBAR_PADDING;
            }
        }

        public void ApplyScrollbarMargin(ref DrawRect child_bounds)
        {
            if (_is_scrollbar_drawn)
            {
                child_bounds.Right -= SCROLLBAR_WIDTH + SCROLLBAR_PADDING;
            }
        }

        /// <summary>
        /// Adds the bar width to the right padding of a FloatingActionButtonContainerBase
        /// grandparent, or else parent, if one exists; otherwise it adds it to the view itself.
        /// Each call adds another 20 to the current padding, so a right padding of 10 becomes 30
        /// after one call and 50 after two.
        /// </summary>
        public void ApplyScrollbarPadding(Xamarin.Forms.Layout view)
        {
            if (_is_scrollbar_drawn)
            {
                var fabContainer = (view)?.Parent?.Parent as FloatingActionButtonContainerBase ?? (view)?.Parent as FloatingActionButtonContainerBase;
                if (fabContainer != null)
                {
                    fabContainer.Padding = new Thickness(fabContainer.Padding.Left, fabContainer.Padding.Top, fabContainer.Padding.Right + SCROLLBAR_WIDTH + SCROLLBAR_PADDING, fabContainer.Padding.Bottom);
                    _is_padding_on_parent = true;
                    return;
                }

                view.Padding = new Thickness(view.Padding.Left, view.Padding.Top, view.Padding.Right + SCROLLBAR_WIDTH + SCROLLBAR_PADDING, view.Padding.Bottom);
                _is_padding_on_parent = false;
            }
        }

        public DrawPoint GetScrollOffset()
        {
            return _scroll_offset;
        }

        /// <summary>
        /// The return value tells whether the shifted child still overlaps the view. Example:
        /// position 0.5, content 1000, view 0..400 gives offset −300. A child at 0..100 moves to
        /// −300..−200 and the method returns false.
        /// </summary>
        public bool ApplyOffset(ref DrawRect child_bounds, bool include_scrollbar_margin)
        {
            child_bounds.Offset(_scroll_offset);

            if (include_scrollbar_margin && _is_scrollbar_drawn)
            {
                child_bounds.Right -= SCROLLBAR_WIDTH + SCROLLBAR_PADDING;
            }

            if (child_bounds.IntersectsWith(_view_bounds))
            {
                return true;
            }

            return false;
        }

        private void _calculateOffset()
        {
            float height = _content_size.Height;
            float viewHeight = _view_bounds.Height;

            // Example: position 0.25, content 1000, view 400 gives y = −0.25·600 = −150. Content
            // no taller than the view gives y = 0 at any position.
            _scroll_offset = new DrawPoint(0, -(float)_position * Math.Max(0f, height - viewHeight));
        }

        public void DrawScrollBar(ICanvas canvas, DrawRect view_bounds)
        {
            if (!_is_scrollbar_drawn)
            {
                return;
            }

            if (_is_padding_on_parent)
            {
                // The parameter is a copy, so this shift affects only this drawing pass.
                view_bounds.Offset(SCROLLBAR_WIDTH + SCROLLBAR_PADDING, 0);
            }

            float height = _content_size.Height;
            float viewHeight = _view_bounds.Height;
            bool scroll = height > viewHeight;

            var scrollbar_area_bounds = new DrawRect(view_bounds.Right - SCROLLBAR_WIDTH, view_bounds.Top, view_bounds.Right, view_bounds.Bottom);
            var scrollbar_temp_bounds = scrollbar_area_bounds;

            scrollbar_temp_bounds.Inflate(-2, -2);
            float scrollbarTotalHeight = scrollbar_temp_bounds.Height;
            // The thumb is never shorter than 20. Example: track 396 (400 minus 2 px per side),
            // view 400, content 1000 gives a thumb of 158.4 and a free height of 237.6. Position
            // 0.5 puts the thumb's top 118.8 below the track top.
            float scrollbarHeight = Math.Max(SCROLLBAR_MIN_HEIGHT, (scrollbarTotalHeight * viewHeight) / height);
            float scrollbarPosition = (scrollbarTotalHeight - scrollbarHeight) * (float)_position;

            var scrollbar_bounds = new DrawRect(scrollbar_temp_bounds.Left, scrollbar_temp_bounds.Top + scrollbarPosition, scrollbar_temp_bounds.Right, scrollbar_temp_bounds.Top + scrollbarPosition + scrollbarHeight);

            // The bar is painted only when the content is taller than the view, but the geometry
            // below is stored in either case.
            if (scroll)
            {
                if (SkiaPlatform.IS_DEBUG)
                {
                    canvas.DrawRectFill(scrollbar_area_bounds, Color.LightSkyBlue);
                }
                canvas.DrawRectFill(scrollbar_area_bounds, HardcodedStyles.ColorScrollbarAreaBackground);
                canvas.DrawRectFill(scrollbar_bounds, _is_hovering_over_scrollbar ? HardcodedStyles.ColorScrollbarBackgroundHighlight : HardcodedStyles.ColorScrollbarBackgroundNormal);
                canvas.DrawRectStroke(scrollbar_area_bounds, HardcodedStyles.ColorScrollbarAreaBorderNormal);
            }

            // The free height is the distance the thumb can travel; _handleMouseDrag divides
            // pointer movement by it.
            _scrollbar_free_height = scrollbarTotalHeight - scrollbarHeight;
            _scrollbar_area_bounds = scrollbar_area_bounds;
            _scrollbar_bounds = scrollbar_bounds;
        }

        internal void HandleHover(DrawPoint p, bool value)
        {
            if (!_is_scrollbar_drawn)
            {
                return;
            }

            var view_bounds = _view_bounds;
            if (_is_padding_on_parent)
            {
                view_bounds.Offset(SCROLLBAR_WIDTH + SCROLLBAR_PADDING, 0);
            }

            var scrollbar_area_bounds = new DrawRect(view_bounds.Right - SCROLLBAR_WIDTH, view_bounds.Top, view_bounds.Right, view_bounds.Bottom);
            // The hover area is 5 px wider than the strip on every side. It is built from the
            // stored _view_bounds, not from the bounds last passed to DrawScrollBar.
            scrollbar_area_bounds.Inflate(5, 5);

            Log.Debug($"p = {p}, scrollbar_area_bounds = {scrollbar_area_bounds}");

            if (scrollbar_area_bounds.Contains(p))
            {
                _is_hovering_over_scrollbar = value;
            }
            else
            {
                _is_hovering_over_scrollbar = false;
            }
        }

        public bool HandleMouseWheel(DrawPoint p, int delta_y)
        {
            float height = _content_size.Height;
            float viewHeight = _view_bounds.Height;
            // Each wheel unit moves 2 px of content. Example: delta 120 with a scrollable range of
            // 600 moves the position by 240/600 = 0.4. The method always returns false, even when
            // it scrolled.
            if (height > viewHeight)
            {
                const double scroll_speed = 2;
                _performScroll(scroll_speed * delta_y, is_percentage: false, is_relative: true);
            }

            return false;
        }

        public bool HandleMouseDragStart(DrawPoint p)
        {
            // The mode follows the hover flag. Over the bar, the press starts a thumb drag;
            // elsewhere it starts a fling drag. The method returns false when the chosen mode is
            // not allowed.
            if (_is_hovering_over_scrollbar)
            {
                if (_allow_scrollbar_drag)
                {
                    _drag_scrollbar_origin = _position;

                    _is_dragging_scrollbar = true;
                    return true;
                }
            }
            else
            {
                if (_allow_fling_drag)
                {
                    _is_dragging_fling = true;
                    return true;
                }
            }

            return false;
        }

        public bool HandleMouseDragMove(SkiaDragEventArgs e)
        {
            if (_is_dragging_scrollbar || _is_dragging_fling)
            {
                _handleMouseDrag(e, is_stop: false);
                return true;
            }

            return false;
        }

        public bool HandleMouseDragStop(SkiaDragEventArgs e)
        {
            if (_is_dragging_scrollbar || _is_dragging_fling)
            {
                _handleMouseDrag(e, is_stop: true);

                _is_dragging_scrollbar = false;
                _is_dragging_fling = false;
                return true;
            }

            return false;
        }

        public void HandleMouseDragCancel(SkiaDragEventArgs e)
        {
            // Only the drag flags are cleared; the position and any fling animation are left as
            // they are.
            _is_dragging_scrollbar = false;
            _is_dragging_fling = false;
        }

        private void _handleMouseDrag(SkiaDragEventArgs e, bool is_stop)
        {
            float height = _content_size.Height;
            float viewHeight = _view_bounds.Height;
            if (_is_dragging_scrollbar)
            {
                // Absolute mode: position = origin + total pointer movement / free height.
                // Example: origin 0.5, free height 237.6 and a 118.8 px drag down give 1.0.
                double diffPercentage = _drag_scrollbar_origin + (e.DiffOrigin.Height / _scrollbar_free_height);
                _performScroll(diffPercentage, is_percentage: true, is_relative: false);
            }

            if (_is_dragging_fling && height > viewHeight)
            {
                // Speed −1 moves the content with the pointer: dragging down by 30 px moves the
                // position toward the top by 30 px of content.
                const double scroll_speed = -1;
                // Any earlier fling is stopped on every move and on release.
                _animation_fling?.Stop(false);

                if (is_stop)
                {
                    var diffOrigin = e.DiffOrigin.Height;

                    // On release, Runtime = total drag·30, clamped to 2000..5000; a 100 px drag
                    // gives 3000, and an upward drag gives 2000. Each step moves by −0.1·total
                    // drag·PercentagePending², so the steps shrink as PercentagePending shrinks.
                    _animation_fling = new SkiaAnimation
                    {
                        Runtime = (diffOrigin * 3000d / 100d).Clamp(2000d, 5000d),
                        ValueOrigin = diffOrigin,
                        ExecuteWhileRunning = args =>
                        {
                            double deltaScroll = 0.1f * scroll_speed * args.ValueOrigin * (args.PercentagePending * args.PercentagePending);
                            _performScroll(deltaScroll, is_percentage: false, is_relative: true);
                        }, 
                    };
                }
                else
                {
                    // While moving, only the change since the previous event is applied, in
                    // pixels.
                    _performScroll(scroll_speed * e.DiffPrevious.Height, is_percentage: false, is_relative: true);
                }
            }
        }

        private void _performScroll(double delta_y, bool is_percentage, bool is_relative)
        {
            float height = _content_size.Height;
            float viewHeight = _view_bounds.Height;

            if (!is_percentage)
            {
                // Converts pixels to a fraction of the scrollable range, content height minus view
                // height.
                delta_y /= (height - viewHeight);
            }

            if (is_relative)
            {
                // A relative step changes the position only when it moves away from the end it is
                // at. Example: at position 1 a positive delta is skipped.
                if (delta_y > 0 && _position < 1 || delta_y < 0 && _position > 0)
                {
                    _position = (_position + delta_y).Clamp(0, 1);
                    _calculateOffset();
                }
            }
            else
            {
                _position = delta_y.Clamp(0, 1);
                _calculateOffset();
            }

            // The invalidation is scheduled even when the position did not change.
            _renderer.SendScheduleSkiaInvalidation();
        }
    }
}
