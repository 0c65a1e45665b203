/*
 * Draws a semi-transparent overlay of four stacked text lines while self tests run: a fixed
 * heading, the current task, progress and a queue summary. Callers set the middle two through
 * SetTextCurrentTask and SetTextProgress. A background loop refreshes the fourth once per second,
 * and that loop lives only while the overlay has a parent. Text lines two to four are hidden while
 * their text is empty.
 */
using System;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    /// <summary>
    /// Overlay shown while self tests are running in background.
    /// </summary>
    public sealed class SelfTestsOverlay : Layout<View>
    {
        private readonly Wrapper _wrapper;
        private readonly IWindowContext _window_context;
        private readonly StackLayout _stacklayout;
        private readonly TextControl _text1;
        private readonly TextControl _text2;
        private readonly TextControl _text3;
        private readonly TextControl _text4;
        /// <summary>
        /// Counts attach and detach events; a loop keeps running only while the generation it
        /// captured is still the latest, so a detach or reattach stops any older loop.
        /// </summary>
        private int _generation_latest;

        public SelfTestsOverlay(Wrapper wrapper, IWindowContext window_context)
        {
            _wrapper = wrapper;
            _window_context = window_context;

            _stacklayout = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 20,
            };
            Children.Add(_stacklayout);


            _text1 = new TextControl(window_context)
            {
                Text = "The app is testing itself.",
                FontSize = 16,
                TextColorNormal = Color.Black,
                LineBreakMode = LineBreakMode.WordWrap,
                BackgroundColor = Color.White.MultiplyAlpha(0.4),
            };
            _stacklayout.Children.Add(_text1);

            _text2 = new TextControl(window_context)
            {
                Text = "",
                FontSize = 16,
                TextColorNormal = Color.Black,
                LineBreakMode = LineBreakMode.WordWrap,
                BackgroundColor = Color.White.MultiplyAlpha(0.4),
            };
            _stacklayout.Children.Add(_text2);

            _text3 = new TextControl(window_context)
            {
                Text = "",
                FontSize = 16,
                TextColorNormal = Color.Black,
                LineBreakMode = LineBreakMode.WordWrap,
                BackgroundColor = Color.White.MultiplyAlpha(0.4),
            };
            _stacklayout.Children.Add(_text3);

            _text4 = new TextControl(window_context)
            {
                Text = "",
                FontSize = 16,
                TextColorNormal = Color.Black,
                LineBreakMode = LineBreakMode.WordWrap,
                BackgroundColor = Color.White.MultiplyAlpha(0.4),
            };
            _stacklayout.Children.Add(_text4);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // The margin on every edge is 15% of the smaller side; for 400x800 it is 60, giving
            // the stack a 280x680 rectangle at (x+60, y+60).
            var min_size = Math.Min(width * 0.15, height * 0.15);

            _stacklayout.Layout(new Rectangle(
                x + min_size,
                y + min_size,
                width - min_size - min_size,
                height - min_size - min_size));
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            if (Parent != null)
            {
                // Capturing g before the task starts lets a later OnParentSet, which increments
                // the counter, end this loop at its next check.
                var g = ++_generation_latest;
                Tasks.Forget(Task.Run(async () =>
                {
                    await _runLoopAsync(() => g == _generation_latest);
                }));
            }
            else
            {
                // Bumping the generation on detach makes the running loop's check fail, so it
                // exits after its current delay.
                ++_generation_latest;
            }
        }

        private async Task _runLoopAsync(Func<bool> is_still_running)
        {
            while (is_still_running())
            {
                // The text control is updated on the main thread, and the queue state is read
                // there too.
                await ALVITIA.Standard.MainThread.Of(_wrapper).InvokeOnMainThreadAsync(() =>
                {
                    var state = _wrapper.Get<QueueStateService>().ReportState(_window_context, null);

                    // Photos sum queued shop assets and queued files; thumbnails sum pending files
                    // and pending shop assets.
                    _text4.Text = $"queue state: {state.CountQueuedRows} rows, {state.CountQueuedShopAssets + state.CountQueuedFiles} photos, {state.CountThumbnailsPendingFiles + state.CountThumbnailsPendingShopAssets} thumbnails";
                    DeclarationScope.IsVisible[_text4] = !string.IsNullOrEmpty(_text4.Text);
                });
                // The generation is checked only once per second, so a loop can run one more pass
                // after a detach.
                await Task.Delay(1000);
            }
        }

        internal void SetTextCurrentTask(string value)
        {
            _text2.Text = value;
            DeclarationScope.IsVisible[_text2] = !string.IsNullOrEmpty(_text2.Text);
        }

        internal void SetTextProgress(string value)
        {
            _text3.Text = value;
            DeclarationScope.IsVisible[_text3] = !string.IsNullOrEmpty(_text3.Text);
        }
    }
}
