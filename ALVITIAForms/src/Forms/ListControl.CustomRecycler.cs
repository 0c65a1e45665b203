/*
 * Lays out a fixed pool of recycled view holders for a list and handles touch and hover on their
 * rows. Each holder with an assigned item layout is placed at the origin with that layout's
 * height, and holders without one are parked far above the visible area. The height this layout
 * asks for comes from CalculatedHeight, which callers set from outside. Touch and hover points are
 * matched to the holder whose item layout spans the point's Y, and a shared touch-animation view
 * is moved over that row. A press starts a background refresh loop of up to one second; a release
 * reports the tap, while a cancel, a timeout or a scroll of more than 10 units drops it.
 */
using System;
using System.Threading.Tasks;
using System.Linq;
using ALVITIA.Standard;
using ALVITIA.Logging;
using ALVITIA.Assets;
using Xamarin.Forms;
using Diagnostics = System.Diagnostics;
using Layout = Xamarin.Forms.Layout<Xamarin.Forms.View>;
namespace ALVITIA.Forms
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public sealed class ListControlInnerLayout_CustomRecycler : Layout, ITouchEffectEvents, IHoverEvents
    {
        #region private fields
        private readonly IWindowContext _window_context;
        private readonly Wrapper _wrapper;
        private readonly bool _debug;
        private readonly AtomicArray<ViewHolder_CustomRecycler> _viewholders;
        private readonly ITouchAnimation _touch_animation;
        private readonly Action<Item> _send_tapped;
        /// <summary>
        /// Static, so it is shared by every instance: a press in one list also ends refresh loops
        /// started in another.
        /// </summary>
        private static long _animation_generation;
        private Item _selected_item;
        private double _scroll_y, _scroll_y_begin_touch;
        #endregion
        #region public field
        /// <summary>
        /// OnMeasure returns this as the desired height, so a new value only takes effect after a
        /// measure invalidation such as SendInvalidationOfMeasure.
        /// </summary>
        public double CalculatedHeight;
        #endregion

        #region constructor
        public ListControlInnerLayout_CustomRecycler(IWindowContext window_context, AtomicArray<ViewHolder_CustomRecycler> viewholders,
            ITouchAnimation touch_animation, Action<Item> send_tapped)
        {
            _window_context = window_context;
            _wrapper = window_context.Wrapper;
            _debug = window_context.Wrapper.Settings().Get(FormsSettings.DebugModeList);
            _viewholders = viewholders;
            _touch_animation = touch_animation;
            _send_tapped = send_tapped;

            Effects.Add(Effect.Resolve("ALVITIA.TouchEffect"));
        }
        #endregion

        #region overridden methods
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            using (var __ = new LogScope())
            {
                // The touch animation must also be a View, or this cast throws.
                Xamarin.Forms.View touch_view = (Xamarin.Forms.View)_touch_animation;
                // Its height comes from the last row chosen by SendPressed or SendHover.
                touch_view.Layout(new Rectangle(0, 0, width, touch_view.HeightRequest));

                foreach (var viewholder in _viewholders)
                {
                    var layout = viewholder?.AssignedItemLayout;
                    if (layout != null)
                    {
                        if (_debug) Log.Debug($"layout children: viewholder {viewholder.Id} has a layout assigned and is {(viewholder.View.IsVisible ? "visible" : "not visible")}");
                        viewholder.View.Layout(new Rectangle(0, 0, width, layout.Height));
                    }
                    else
                    {
                        if (_debug) Log.Debug($"layout children: viewholder {viewholder.Id} has no layout assigned and is {(viewholder.View.IsVisible ? "visible" : "not visible")}");
                        // Parking at Y -10000 with height 1 keeps idle recycled holders laid out
                        // but out of sight.
                        viewholder.View.Layout(new Rectangle(0, -10000, width, 1));
                    }
                }
            }
        }

        /// <summary>
        /// Adding or removing recycled children does not trigger a re-measure; callers invalidate
        /// explicitly through the internal methods below.
        /// </summary>
        protected override bool ShouldInvalidateOnChildAdded(View child) => false;
        protected override bool ShouldInvalidateOnChildRemoved(View child) => false;

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            if (_debug) Log.Debug($"height wanted for measuring and is set to {CalculatedHeight}");
            // Before the first layout, Width is not positive, so a width of 100 is used.
            return new SizeRequest(new Size(Width > 0 ? Width : 100, CalculatedHeight));
        }
        #endregion

        #region touch effect methods/callbacks
        bool ITouchEffectEvents.SendPressed(Point p)
        {
            var viewholder = _findByPoint(p);
            var layout = viewholder?.AssignedItemLayout;
            var item = viewholder?.AssignedItem;
            if (layout == null || item == null || item.GetParam<bool>((SettingsKey)"DISABLE_CLICK"))
                return true;
            _selected_item = viewholder.AssignedItem;
            // The scroll position at press time is the baseline that NotifyOfScroll compares
            // against.
            _scroll_y_begin_touch = _scroll_y;

            Xamarin.Forms.View touch_view = (Xamarin.Forms.View)_touch_animation;
            touch_view.TranslationY = layout.Top;
            touch_view.HeightRequest= layout.Height;
            _touch_animation.StartAnimation();
            _touch_animation.InvalidateAnimation();
            // Incrementing the generation makes any older loop exit: a loop holding g=4 stops once
            // the counter reads 5.
            var animation_generation = ++_animation_generation;
            Tasks.Forget(Task.Run(() => _loopAnimation(animation_generation)));

            return true;
        }

        bool ITouchEffectEvents.SendReleased(Point p)
        {
            _touch_animation.StopAnimation();
            // _finishTap reports the tap only when a press selected an item, and it clears the
            // selection so a tap is sent at most once.
            _finishTap(false);

            return true;
        }

        bool ITouchEffectEvents.SendCanceled(Point p)
        {
            _finishTap(true);
            _touch_animation.StopAnimation();

            return true;
        }

        void IHoverEvents.SendHover(Point p, bool value)
        {
            var viewholder = _findByPoint(p);
            var layout = viewholder?.AssignedItemLayout;
            var item = viewholder?.AssignedItem;
            if (layout == null || item == null || item.GetParam<bool>((SettingsKey)"DISABLE_HOVER"))
                return;
            Xamarin.Forms.View touch_view = (Xamarin.Forms.View)_touch_animation;
            touch_view.TranslationY = layout.Top;
            touch_view.HeightRequest = layout.Height;
            _touch_animation.InvalidateAnimation();
        }
        #endregion
        #region private methods
        private ViewHolder_CustomRecycler _findByPoint(Point p)
        {
            if (_debug) Log.Debug($"find point: {p}");
            foreach (var viewholder in _viewholders)
            {
                var layout = viewholder?.AssignedItemLayout;
                // The comparisons are strict, so a point exactly on a row edge matches nothing,
                // and the first matching holder in pool order wins.
                if (layout != null
                    && layout.Top < p.Y
                    && layout.Bottom > p.Y)
                {
                    if (_debug) Log.Debug($"found point inside viewholder: top = {layout.Top}, bottom = {layout.Bottom}");
                    return viewholder;
                }
            }

            if (_debug) Log.Debug("could not find point inside any viewholder: " + _viewholders.Select(vh => (vh, vh?.AssignedItemLayout)).Where(o => o.Item2 != null).Select(o => $"top = {o.Item2.Top}, bottom = {o.Item2.Bottom}").Join(","));

            return null;
        }

        private async void _loopAnimation(long g)
        {
            var sw = Diagnostics.Stopwatch.StartNew();

            // Refreshes run about every 20 ms plus the main-thread round trip and stop after 1000
            // ms or as soon as another press or a finished tap changes the generation.
            while (sw.ElapsedMilliseconds < 1000
                && g == _animation_generation)
            {
                await MainThread.Of(_wrapper).InvokeOnMainThreadAsync(() =>
                {
                    if (g == _animation_generation) _touch_animation?.InvalidateAnimation();
                });
                await Task.Delay(20);
            }

            // If the generation is still unchanged after the loop, the press was held past one
            // second and is dropped without a tap.
            MainThread.Of(_wrapper).BeginInvokeOnMainThread(() =>
            {
                if (g != _animation_generation) return;
                _touch_animation.StopAnimation();
                _finishTap(true);
            });
        }

        private void _finishTap(bool canceled)
        {
            if (_selected_item is null) return;
            var item = _selected_item;
            _selected_item = null;
            // Bumping the generation stops the refresh loop belonging to this press.
            ++_animation_generation;
            // -1 means no press is in progress, which turns off the scroll check in
            // NotifyOfScroll.
            _scroll_y_begin_touch = -1;
            if (!canceled)
            {
                _send_tapped(item);
            }
        }
        #endregion
        #region internal methods
        internal void NotifyOfScroll(double scroll_y)
        {
            // With a press starting at scroll 200, a scroll to 211 (difference 11) cancels the
            // tap, while a scroll to 210 does not.
            _scroll_y = scroll_y;
            // stop tap event if user scrolls between animation start and release
            if (_scroll_y_begin_touch != -1 && Math.Abs(scroll_y - _scroll_y_begin_touch) > 10)
            {
                _finishTap(true);
                _touch_animation.StopAnimation();
            }
        }
        internal void SendInvalidationOfMeasure() => InvalidateMeasure();
        internal void SendInvalidationOfLayout() => InvalidateLayout();
        #endregion
    }
}
