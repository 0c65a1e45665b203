/*
 * Provides the base for large touch buttons that each show an icon, a title and an optional
 * subtitle in a custom layout. Touch events set IsPressed and call UpdateState; a release then
 * calls OnClicked. Subclasses add the parts to the layout and supply Load, UpdateState, OnClicked
 * and OnTimeLoopAsync. TimeRecordButtonLayout places the parts in proportion to the button's
 * height.
 */
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Framework;
using ALVITIA.Logging;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    public abstract class TimeRecordButton : ClickableContentView, ITouchEffectEvents
    {
        protected readonly IWindowContext _window_context;

        /// <summary>
        /// The layout ignores input, so touches reach the button and its touch effect.
        /// </summary>
        protected TimeRecordButtonLayout layout = new TimeRecordButtonLayout { InputTransparent = true };
        protected IconButton icon;
        protected TimeRecordButtonTitle title;
        protected TimeRecordButtonSubtitle subtitle;

        public TimeRecordModel TimeRecord
        {
            get { return time_record; }
        }

        protected bool IsPressed;

        protected readonly int TextSizeTitle = 22;

        protected readonly int TextSizeSubtitle = 16;

        protected TimeRecordModel time_record;

        protected Wrapper _wrapper => _window_context.Wrapper;

        public Wrapper Wrapper => _window_context.Wrapper;

        //--------

        protected TimeRecordButton(IWindowContext window_context)
        {
            _window_context = window_context;

            var idiom = ResponsiveCell.GetResponsiveIdiom(window_context);
            // Large idiom: height 90, icon 80, font 70; any other idiom: 55, 45 and 35.
            HeightRequest = (idiom == ResponsiveIdiom.L ? 90 : 55);
            icon = new IconButton(_window_context, true)
            {
                SizeRequest = (idiom == ResponsiveIdiom.L ? 80 : 45),
                FontSize = (idiom == ResponsiveIdiom.L ? 70 : 35),
                IsEnabled = false,
                InputTransparent = true,
                Transparency = ControlTransparency.TRANSPARENCY_NONE,
            };
            // The icon, title and subtitle are only created here; each subclass adds the ones it
            // needs to layout.
            title = new TimeRecordButtonTitle(_window_context) { FontSize = TextSizeTitle, TextColorNormal = Color.White };
            subtitle = new TimeRecordButtonSubtitle(_window_context) { FontSize = TextSizeSubtitle, TextColorNormal = Color.White };

            // add layouts to our scope
            Content = layout;

            // add touch effects
            Effects.Add(Effect.Resolve("ALVITIA.TouchEffect"));
        }

        public abstract void Load(TimeRecordModel time_record);

        protected abstract void UpdateState();

        protected abstract void OnClicked();

        //--------

        public abstract Task OnTimeLoopAsync();

        //--------

        public override bool SendPressed(Point p)
        {
            // Pressing only updates the look; nothing is triggered until release.
            IsPressed = true;
            UpdateState();
            return true;
        }

        /// <summary>
        /// A release clears the pressed look first and then fires OnClicked, so the click happens
        /// on release.
        /// </summary>
        public override bool SendReleased(Point p)
        {
            IsPressed = false;
            UpdateState();
            OnClicked();
            return true;
        }

        public override bool SendCanceled(Point p)
        {
            // Cancel neither changes IsPressed nor calls UpdateState, and returns false.
            return false;
        }
    }

    //--------

    public class TimeRecordButtonLayout : Layout<View>
    {
        public TimeRecordButtonLayoutMode Mode = TimeRecordButtonLayoutMode.Minimal;

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Sizes of 10 or less are skipped. Padding is 5 percent of the height and the square
            // icon takes 90 percent; at height 90 that gives padding 4.5 and an 81-point icon at
            // (4.5, 4.5).
            if (width > 10 && height > 10)
            {
                var padding = height * 0.05;
                var rect_icon = height * 0.9;

                // Minimal mode centres a 28-high title beside the icon and never places the
                // subtitle; at height 90 the title top is (90 − 28 − 4.5) / 2 = 28.75.
                if (Mode == TimeRecordButtonLayoutMode.Minimal)
                {
                    foreach (var child in Children.Where(c => c.IsVisible))
                    {
                        if (child is IconButton)
                        {
                            var rect = new Rectangle(padding, padding, rect_icon, rect_icon);
                            child.Layout(rect);
                        }
                        if (child is TimeRecordButtonTitle)
                        {
                            var title_height = 28;
                            child.WidthRequest = width;
                            var rect = new Rectangle(padding + rect_icon, (height - title_height - padding) / 2.0, width - rect_icon - padding, title_height);
                            child.Layout(rect);
                        }
                    }
                }
                else if (Mode == TimeRecordButtonLayoutMode.Detailed)
                {
                    // Detailed mode puts the title at the top and the 20-high subtitle below it,
                    // half a padding lower; at height 90 the subtitle top is 4.5 + 28 + 2.25 =
                    // 34.75.
                    var title_height = 28;
                    var subtitle_height = 20;
                    var subtitle_offset = padding / 2;
                    foreach (var child in Children.Where(c => c.IsVisible))
                    {
                        if (child is IconButton)
                        {
                            var rect = new Rectangle(padding, padding, rect_icon, rect_icon);
                            child.Layout(rect);
                        }
                        if (child is TimeRecordButtonTitle)
                        {
                            child.WidthRequest = width;
                            var rect = new Rectangle(padding + rect_icon, padding, width - rect_icon - padding, title_height);
                            child.Layout(rect);
                        }
                        if (child is TimeRecordButtonSubtitle)
                        {
                            child.WidthRequest = width;
                            var rect = new Rectangle(padding + rect_icon, padding + title_height + subtitle_offset, width - rect_icon - padding, subtitle_height);
                            child.Layout(rect);
                        }
                    }
                }
            }
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            // Always reports 100 by 100 whatever the constraints, so the button's size comes from
            // its HeightRequest and the parent layout.
            return new SizeRequest(new Size(100, 100));
        }
    }

    //--------

    public class TimeRecordButtonSubtitle : TextControl
    {
        public TimeRecordButtonSubtitle(IWindowContext window_context) : base(window_context)
        {
        }
    }

    public class TimeRecordButtonTitle : TextControl
    {
        public TimeRecordButtonTitle(IWindowContext window_context) : base(window_context)
        {
        }
    }
}
