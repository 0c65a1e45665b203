/*
 * Renders a vertical wheel-style picker whose options scroll past a highlighted band centered in
 * the bounds. _scroll_index is a fractional item position that wheel and drag input change and
 * that a snap animation rounds to the nearest whole item. When the snap succeeds, that item
 * becomes the element's SelectedOption. Changes to SelectedOption scroll back to the matching
 * item, which keeps the element and the visual position in step. IsBusy is set while scrolling and
 * cleared when a snap completes.
 */
using System;
using ALVITIA.Forms;
using ALVITIA.Logging;
using ALVITIA.Skia;
using ALVITIA.Skia.Text;
using Xamarin.Forms;

namespace ALVITIA.Skia
{
    public class SkiaPickerControlRenderer : SkiaVisualElementRenderer<PickerControl>
    {
        public SkiaPickerControlRenderer(SkiaPlatform platform, PickerControl element)
            : base(platform, element)
        {
            _text_rendering = new SimplifiedTextRendering(_textpaint_default);
            // The initial scroll position is the index of the already selected option.
            _updateFromModel();
        }

        protected override void _elementPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            base._elementPropertyChanged(e);
            if (e.PropertyName == WhichProperty<PickerControl>(p => p.SelectedOption))
            {
                _updateFromModel();
            }
        }

        private void _updateFromModel()
        {
            // If the selected option is not in the items, IndexOf yields -1, and the clamp below
            // turns that into -0.45.
            int index = Element.ItemsArray.IndexOf(Element.SelectedOption);
            _performScroll(index, relative: false);
        }

        private double _scroll_index_min
        {
            // The range may overshoot by 0.45 of an item at either end. Rounding then still snaps
            // to a valid index: with 3 items the maximum 2.45 rounds to 2.
            get { return -0.45; }
        }

        private double _scroll_index_max
        {
            get { return Element.ItemsArray.Length - 1 + 0.45; }
        }

        protected override void _draw(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
        {
            canvas.Save();
            canvas.ClipRect(bounds);

            var paint = _textpaint_default;
            string text = Element.Text;
            var tr_size = _text_rendering.GetDesiredSize(paint, text, LineBreakMode.TailTruncation,
                Element.HorizontalTextAlignment, TextAlignment.Center, 0, 0, false, false);
            // The row height is one and a half times the measured text height. It is only known
            // after a draw, so drag scaling uses the padding alone before the first draw.
            _lineheight = (float)tr_size.Height * 1.5f;

            var items = Element.ItemsArray;

            // The highlight band is one row tall, centered vertically. The item at index equal to
            // _scroll_index lands exactly in it.
            DrawRect r_current = new DrawRect(bounds.Left, bounds.Top + (bounds.Height - _lineheight) / 2f,
                bounds.Right, bounds.Bottom - (bounds.Height - _lineheight) / 2f);

            canvas.DrawRectFill(r_current, HardcodedStyles.ColorBlockHighlight);

            for (int i = 0; i < items.Length; i++)
            {
                var item = items[i];
                DrawRect r_icon = r_current;
                // Each item is offset by a row plus padding per index away from the scroll
                // position. With a 30-pixel row and index 2 at scroll 0.5, the item sits 1.5 × 35
                // = 52.5 pixels below the band.
                r_icon.Offset(0, (_lineheight + _lineheight_padding) * (float)(i - _scroll_index));
          
                _text_rendering.Draw(canvas, r_icon, paint, item.Title ?? string.Empty, LineBreakMode.TailTruncation, Element.HorizontalTextAlignment, TextAlignment.Center);
            }

            canvas.Restore();
        }

        /// <summary>
        /// This override is left empty, so child elements are not drawn.
        /// </summary>
        protected override void _drawChildren(ICanvas canvas, DrawInfo draw_info, DrawRect view_bounds)
        {

        }

        protected override bool _canHitTest(HitTestPurposeKind purpose)
        {
            // Only drag and wheel input is hit-tested. Clicks are not handled by this control.
            if (purpose == HitTestPurposeKind.BUTTON_LEFT_DRAG
                || purpose == HitTestPurposeKind.WHEEL)
            {
                return true;
            }
            return false;
        }

        protected override bool _checkHitTest(HitTestPurposeKind purpose, DrawPoint p)
        {
            return base._checkHitTest(purpose, p);
        }

        protected override bool _handleMouseWheel(DrawPoint p, int delta_y)
        {
            // Any running snap is stopped first so it does not fight the manual scroll. The wheel
            // then moves one item, with a positive delta moving to the next index.
            _animation_snap?.Stop(false);
            _sendBusy(true);
            _performScroll(delta_y > 0 ? 1 : -1, relative: true);
            _snap();
            return true;
        }

        protected override bool _handleMouseDragStart(DrawPoint p)
        {
            return true;
        }

        protected override bool _handleMouseDragMove(SkiaDragEventArgs e)
        {
            _handleMouseDrag(e, false);

            return true;
        }

        protected override bool _handleMouseDragStop(SkiaDragEventArgs e)
        {
            _handleMouseDrag(e, true);

            return true;
        }

        protected override void _handleHover(DrawPoint p, bool value)
        {
        }

        private void _performScroll(double delta_y, bool relative)
        {
            double target_index = relative ? _scroll_index + delta_y : delta_y;
            // The result is clamped to the overshoot range, and invalidation happens only when the
            // position actually changes.
            double scroll_index = target_index.Clamp(_scroll_index_min, _scroll_index_max);
            if (_scroll_index != scroll_index)
            {
                _scroll_index = scroll_index;
                SendScheduleSkiaInvalidation();
            }
        }

        private void _handleMouseDrag(SkiaDragEventArgs e, bool is_stop)
        {
            // The factor converts pixels to items and is negative, so dragging down moves to
            // earlier items and the list follows the pointer. With a 30-pixel row, 70 pixels down
            // gives -2 items.
            double mult = -1d / (_lineheight + _lineheight_padding);

            if (is_stop)
            {
                _snap();
            }
            else
            {
                _animation_snap?.Stop(false);

                _sendBusy(true);
                _performScroll(mult * e.DiffPrevious.Height, relative: true);
            }
        }

        private void _snap()
        {
            _animation_snap?.Stop(false);
            double scroll_index_orig = _scroll_index;
            // The snap target is the nearest whole index. The animation callback interpolates
            // linearly from the starting position toward it by the elapsed percentage.
            double scroll_index_target = (int)Math.Round(_scroll_index);
            _animation_snap = new SkiaAnimation
            {
                Runtime = 200,
                ValueOrigin = 1,
                ExecuteWhileRunning = (args) =>
                {
                    var scroll_distance = scroll_index_target - scroll_index_orig;
                    double scroll_index = scroll_index_orig + scroll_distance * args.PercentageElapsed;
                    _performScroll(scroll_index, relative: false);
                },
                ExecuteWhenSuccess = () =>
                {
                    _sendBusy(false);
                    // When the snap finishes, the busy state is cleared and the option at the
                    // rounded index is reported.
                    _sendSelectedOption((int)Math.Round(_scroll_index));
                }
            };
        }

        private void _sendSelectedOption(int index)
        {
            Option o;
            var os = Element.ItemsArray;
            // An index outside the items, such as -1 after an overshoot, selects
            // Option.EmptyOption.
            if (index >= 0 && index < os.Length)
            {
                o = os[index];
            }
            else
            {
                o = Option.EmptyOption;
            }
            // The option is only assigned when its key differs, so re-snapping to the current
            // option does not set SelectedOption again.
            if (o.Key != Element.SelectedOption.Key)
            {
                Element.SelectedOption = o;
            }
        }

        private void _sendBusy(bool busy)
        {
            Element.IsBusy = busy;
        }

        private const float _lineheight_padding = 5f;
        private readonly SimplifiedTextRendering _text_rendering;
        
        private SkiaAnimation _animation_snap;
        private double _scroll_index;
        private float _lineheight;
    }
}
