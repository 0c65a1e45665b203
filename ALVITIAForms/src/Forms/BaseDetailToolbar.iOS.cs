/*
 * Lays out the detail toolbar in an iOS style. On the left is a back button made of an image plus
 * the previous page's title, in the middle a centered bold title, and on the right a label that is
 * kept transparent. A stack of extra icons is pinned to the right edge. Unlike a single row,
 * positions are computed by hand in LayoutChildren from fixed fractions of the width.
 * SendHistoryChanged sets the back button's text and IsVisible from the last history entry.
 * _updateVisibility, run by title, page and orientation changes, sets the back button's opacity
 * and the extra icons' visibility. The back button therefore only shows when history exists and
 * the master is a popover.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using ALVITIA.Forms.Properties;
using Rectangle = Xamarin.Forms.Rectangle;

#pragma warning disable 0168
#pragma warning disable 0414
#pragma warning disable 0219

namespace ALVITIA.Forms {
    public sealed class DetailToolbar_iOS : BaseDetailToolbar {

        private readonly ImageTextButton BackButton;
        private readonly TextControl TitleLabel;
        private readonly TextControl ForwardLabel;

        /// <summary>
        /// Groups the extra icons so they can be measured together and placed flush against the
        /// right edge as one block.
        /// </summary>
        private readonly StackLayout _stacklayout_additional_icons;
        private readonly ImmutableArray<View> _additional_icons;

        public DetailToolbar_iOS (IWindowContext window_context) : base (window_context) {
            
            BackButton = new ImageTextButton (window_context) {
                StyleId = "back-button",
                HeightRequest = AppStyleBase.ToolbarHeight,
                BackgroundColorNormal = AppStyleBase.ToolbarBackgroundColor,
                Transparency = ControlTransparency.TransparentIfStateNormal,
                Spacing = 10,
                HorizontalOptions = LayoutOptions.Fill,
                Resource = AssetsForms.IMAGE_BACK_APPLE_WHITE,
                ClickedCommand = new Command (() => _window_context.SendBackPressed ())
            };
            // The image is 0.7 of the toolbar height and 0.625 of that wide. A 44-point toolbar,
            // for example, gives 30.8 by 19.25.
            BackButton.ImageControl.HeightRequest = AppStyleBase.ToolbarHeight * 0.7;
            BackButton.ImageControl.WidthRequest = AppStyleBase.ToolbarHeight * 0.7 * 0.625;
            BackButton.TextControl.Text = String.Empty;
            BackButton.TextControl.FontSize = AppStyleBase.ToolbarFontSize;
            BackButton.TextControl.FontAttributes = AppStyleBase.ToolbarFontAttributes;
            BackButton.TextControl.TextColorNormal = AppStyleBase.ToolbarForegroundColor;
            BackButton.TextControl.LineBreakMode = LineBreakMode.TailTruncation;                    

            TitleLabel = new TextControl (window_context) {
                TextColorNormal = AppStyleBase.ToolbarForegroundColor,
                Text = String.Empty,
                FontSize = AppStyleBase.ToolbarFontSize,
                FontAttributes = FontAttributes.Bold,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,                
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = AppStyleBase.ToolbarHeight,
                LineBreakMode = LineBreakMode.TailTruncation,
                AutomationId = "title-label",
                StyleId = "title-label",
            };

            ForwardLabel = new TextControl (window_context) {
                TextColorNormal = AppStyleBase.ToolbarForegroundColor,
                Text = String.Empty,
                FontSize = AppStyleBase.ToolbarFontSize,
                FontAttributes = AppStyleBase.ToolbarFontAttributes,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = AppStyleBase.ToolbarHeight,
                LineBreakMode = LineBreakMode.TailTruncation,
                AutomationId = "forward-label",
                StyleId = "forward-label",
            };

            _stacklayout_additional_icons = new StackLayout () {
                Orientation = StackOrientation.Horizontal,
                Spacing = 2
            };

            _additional_icons = _window_context.GetAdditionalIcons (string.Empty);
            foreach (var v in _additional_icons) {
                // Extra IconButtons get exactly the toolbar height as width, with no margin added.
                if (v is IconButton ib) {
                    ib.WidthRequest = AppStyleBase.ToolbarHeight;
                }
            }

            BackgroundColor = AppStyleBase.ToolbarBackgroundColor;
            VerticalOptions = LayoutOptions.Start;
            HeightRequest = AppStyleBase.ToolbarHeight;
            
            foreach (var v in _additional_icons) {
                // The extra icons start hidden; _updateVisibility later asks the context about
                // each one.
                ValidationScope.IsVisible [v] = false;
                _stacklayout_additional_icons.Children.Add (v);
            }

            Children.Add (BackButton);
            Children.Add (TitleLabel);
            Children.Add (ForwardLabel);
            Children.Add (_stacklayout_additional_icons);
        }

        /// <summary>
        /// The back button is shown or hidden through Opacity here, while SendHistoryChanged
        /// controls its IsVisible separately. Both must allow it for it to appear.
        /// </summary>
        private void _updateVisibility () {
            if (_window_context.GetHistory ().Any () && _window_context.IsMasterBehaviorPopover ()) {
                BackButton.Opacity = 1;
            } else {
                BackButton.Opacity = 0;
            }
            // Each pass makes the forward label fully transparent again.
            ForwardLabel.Opacity = 0;

            foreach (var v in _additional_icons) {
                ValidationScope.IsVisible [v] = _window_context.ShouldEverShowAdditionalIcon (v);
            }
        }

        /// <summary>
        /// Unlike the other overrides, a null title skips the visibility pass entirely.
        /// </summary>
        public override void SendTitleChanged (string title) {
            if (title is object) {
                TitleLabel.Text = title.Translate ();
                _updateVisibility ();
            }
        }
        public override void SendPageChanged (BasePageControl old_page, BasePageControl new_page) {
            TitleLabel.Text = new_page.Title.Translate ();
            _updateVisibility ();
        }
        public override void SendDeviceOrientationChanged (DeviceOrientation orientation) {
            _updateVisibility ();
        }
        /// <summary>
        /// The last history entry is treated as the page a back press returns to, so its translated
        /// title becomes the back button's text. Empty history clears the text and hides the
        /// button.
        /// </summary>
        public override void SendHistoryChanged (ImmutableArray<BasePageControl> history) {
            var back_page = history.LastOrDefault ();
            if (back_page is object) {
                BackButton.TextControl.Text = back_page is object ? back_page.Title.Translate () : String.Empty;
                ValidationScope.IsVisible [BackButton] = true;
            } else {
                BackButton.TextControl.Text = String.Empty;
                ValidationScope.IsVisible [BackButton] = false;
            }
        }

        protected override void OnSizeAllocated (double width, double height) {
            base.OnSizeAllocated (width, height);
        }

        /// <summary>
        /// Each side column is 20% of the width but at least twice the toolbar height, and the
        /// title gets the rest. With width 375 and a 44-point toolbar, 75 is raised to 88 and the
        /// title gets 199. The back button then spans 0 to 78, the title 88 to 287 and the forward
        /// label 297 to 375.
        /// </summary>
        protected override void LayoutChildren (double x, double y, double width, double height) {
            var w = width;
            var w_1_5 = w * 0.2;
            if (w_1_5 < 2 * AppStyleBase.ToolbarHeight) {
                w_1_5 = 2 * AppStyleBase.ToolbarHeight;
            }
            var w_3_5 = w - 2 * w_1_5;

            BackButton.Layout (new Rectangle (0, 0, w_1_5 - 10, height));
            TitleLabel.Layout (new Rectangle (w_1_5, 0, w_3_5, height));
            ForwardLabel.Layout (new Rectangle (w_1_5 + w_3_5 + 10, 0, w_1_5 - 10, height));

            // The icon block is measured at its requested width and right-aligned, so it occupies
            // part of the forward label's slot.
            var sr = _stacklayout_additional_icons.Measure (width, height).Request;
            _stacklayout_additional_icons.Layout (new Rectangle (width - sr.Width, 0, sr.Width, height));
        }
        /// <summary>
        /// Always requests 200 wide and the toolbar height, whatever the constraints; the parent
        /// decides the real width.
        /// </summary>
        protected override SizeRequest OnMeasure (double widthConstraint, double heightConstraint) {
            return new SizeRequest (new Size (200, AppStyleBase.ToolbarHeight));
        }
    }
}
