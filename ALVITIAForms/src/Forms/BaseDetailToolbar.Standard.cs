/*
 * Builds the detail toolbar as one horizontal row: a back button, the title, any extra icons
 * supplied by the window context, a menu button, and minimize, maximize and close window buttons.
 * All of these sit in a single StackLayout that is given the toolbar's whole rectangle. The
 * constructor creates every button hidden. The four Send... overrides each end in
 * _updateVisibility, which decides what shows from the navigation history, the current page's
 * flags and a style setting. The title text comes either from SendTitleChanged or from the new
 * page's Title in SendPageChanged, and it is translated before display.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Rectangle = Xamarin.Forms.Rectangle;
using ALVITIA.Forms.Properties;

#pragma warning disable 0168
#pragma warning disable 0414
#pragma warning disable 0219

namespace ALVITIA.Forms {
    public sealed class DetailToolbar_Standard : BaseDetailToolbar {

        /// <summary>
        /// The toolbar's only direct child, so the order in which the constructor adds controls to
        /// it is their left-to-right order on screen.
        /// </summary>
        private readonly StackLayout _stacklayout;
        private readonly TextControl _title_label;

        /// <summary>
        /// Filled once in the constructor. Every later visibility pass walks this same array, so
        /// icons the context would return afterwards never appear.
        /// </summary>
        private readonly ImmutableArray<View> _additional_icons;

        public IconButton BackIcon { get; set; }
        public IconButton MenuIcon { get; set; }

        public WindowIconButton MinimizeIcon { get; set; }
        public WindowIconButton MaximizeIcon { get; set; }
        public WindowIconButton CloseIcon { get; set; }

        public DetailToolbar_Standard (IWindowContext window_context) : base (window_context) {

            _stacklayout = new StackLayout () {
                Orientation = StackOrientation.Horizontal,
                Spacing = 2
            };

            Children.Add (_stacklayout);

            // On phones the margin is -20 and elsewhere 20. The back icon adds Math.Max(0,
            // margin), which is 0 on phones and 20 elsewhere. The menu and extra icons add margin
            // / 2 in integer division, giving ToolbarHeight - 10 on phones and ToolbarHeight + 10
            // elsewhere.
            var margin = Device.Idiom == TargetIdiom.Phone ? -20 : 20;

            BackIcon = new IconButton (window_context, true) {
                FontIcon = AssetsForms.FONT_ICON_ARROW_BACK_WHITE,
                SizeRequest = AppStyleBase.ToolbarHeight,
                WidthRequest = AppStyleBase.ToolbarHeight + Math.Max (0, margin),
                BackgroundColorNormal = AppStyleBase.ToolbarBackgroundColor,
                FontSize = AppStyleBase.ToolbarHeight * 0.7,
                AutomationId = "back-icon",
                StyleId = "back-icon",
                ClickedCommand = new Command (() => _window_context.SendBackPressed ())
            };
            // The back button starts hidden and only appears once _updateVisibility finds history
            // while the master behaves as a popover.
            ValidationScope.IsVisible [BackIcon] = false;

            MenuIcon = new IconButton (window_context, true) {
                FontIcon = AssetsForms.FONT_ICON_MENU_WHITE,
                SizeRequest = AppStyleBase.ToolbarHeight,
                WidthRequest = AppStyleBase.ToolbarHeight + margin / 2,
                BackgroundColorNormal = AppStyleBase.ToolbarBackgroundColor,
                FontSize = AppStyleBase.ToolbarHeight * 0.7,
                AutomationId = "menu-icon",
                StyleId = "menu-icon",
                ClickedCommand = new Command (() => _window_context.SendMenuIconTapped ())
            };

            _additional_icons = _window_context.GetAdditionalIcons (string.Empty);
            foreach (var v in _additional_icons) {
                // Only IconButton instances get the adjusted width; any other view keeps the width
                // it arrived with.
                if (v is IconButton ib) {
                    ib.WidthRequest = AppStyleBase.ToolbarHeight + margin / 2;
                }
            }

            _title_label = new TextControl (window_context) {
                TextColorNormal = AppStyleBase.ToolbarForegroundColor,
                Text = String.Empty,
                FontSize = AppStyleBase.ToolbarFontSize,
                FontAttributes = AppStyleBase.ToolbarFontAttributes,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = AppStyleBase.ToolbarHeight,
                LineBreakMode = LineBreakMode.TailTruncation,
                AutomationId = "title-label",
                StyleId = "title-label",
                Margin = new Thickness (10, 0, 0, 0)
            };

            MinimizeIcon = new WindowIconButton (window_context) {
                Kind = WindowIconControlKind.MIN,
                SizeRequest = AppStyleBase.ToolbarHeight,
                BackgroundColorNormal = AppStyleBase.ToolbarBackgroundColor,
                FontSize = AppStyleBase.ToolbarHeight * 0.5,
                AutomationId = "minimize-icon",
                StyleId = "minimize-icon"
            };

            MaximizeIcon = new WindowIconButton (window_context) {
                Kind = WindowIconControlKind.RESTORE_OR_MAX,
                SizeRequest = AppStyleBase.ToolbarHeight,
                BackgroundColorNormal = AppStyleBase.ToolbarBackgroundColor,
                FontSize = AppStyleBase.ToolbarHeight * 0.5,
                AutomationId = "maximize-icon",
                StyleId = "maximize-icon"
            };

            CloseIcon = new WindowIconButton (window_context) {
                Kind = WindowIconControlKind.CLOSE,
                SizeRequest = AppStyleBase.ToolbarHeight,
                BackgroundColorNormal = AppStyleBase.ToolbarBackgroundColor,
                FontSize = AppStyleBase.ToolbarHeight * 0.5,
                AutomationId = "close-icon",
                StyleId = "close-icon"
            };

            BackgroundColor = AppStyleBase.ToolbarBackgroundColor;
            HeightRequest = AppStyleBase.ToolbarHeight;

            // Every optional button starts hidden, so nothing but the title shows until some
            // Send... call runs _updateVisibility.
            ValidationScope.IsVisible [MenuIcon] = false;
            foreach (var v in _additional_icons) {
                ValidationScope.IsVisible [v] = false;
            }

            ValidationScope.IsVisible [MinimizeIcon, MaximizeIcon, CloseIcon] = false;

            // Back button first, then the title, which takes the leftover width because of
            // FillAndExpand. After that come the extra icons and the menu button, and the window
            // buttons end the row on the right.
            _stacklayout.Children.Add (BackIcon);
            _stacklayout.Children.Add (_title_label);
            foreach (var v in _additional_icons) {
                _stacklayout.Children.Add (v);
            }
            _stacklayout.Children.Add (MenuIcon);
            _stacklayout.Children.Add (MinimizeIcon);
            _stacklayout.Children.Add (MaximizeIcon);
            _stacklayout.Children.Add (CloseIcon);

            if (global::Platform.Is (UserInterface.Android)) {
                _title_label.Margin = new Thickness (10, 0, 0, 0);
            }
        }

        /// <summary>
        /// A null title keeps the current text, but visibility is still recomputed.
        /// </summary>
        public override void SendTitleChanged (string title) {
            if (title is object) {
                _title_label.Text = title.Translate ();
            }
            _updateVisibility ();
        }
        /// <summary>
        /// Only the new page is consulted; a null Title on it leaves the previous text in place.
        /// </summary>
        public override void SendPageChanged (BasePageControl old_page, BasePageControl new_page) {
            var title = new_page.Title;
            if (title is object) {
                _title_label.Text = title.Translate ();
            }
            _updateVisibility ();
        }
        public override void SendDeviceOrientationChanged (DeviceOrientation orientation) {
            _updateVisibility ();
        }
        public override void SendHistoryChanged (ImmutableArray<BasePageControl> history) {
            _updateVisibility ();
        }

        /// <summary>
        /// Recomputes every visibility from scratch on each call, so the Send... overrides can call
        /// it in any order and as often as they like.
        /// </summary>
        private void _updateVisibility () {
            if (_window_context.GetHistory ().Any () && _window_context.IsMasterBehaviorPopover ()) {
                ValidationScope.IsVisible [BackIcon] = true;
            } else {
                ValidationScope.IsVisible [BackIcon] = false;
            }

            var page = _window_context.GetCurrentPage ();

            Log.Debug ("_updateVisibility");

            // The whole toolbar hides when there is no current page or the page reports HasToolbar
            // false.
            LayoutScope.IsVisible [this] = page is object && page.HasToolbar;

            bool is_isolated_page = page is object && page.IsIsolatedPage;
            var has_menu_icon = page is object && page.HasMenuIcon;
            // The menu button needs all four conditions. For example, a non-isolated page with
            // HasMenuIcon set, a popover master and ShouldEverShowMenuIcon true shows it; flipping
            // any one of them hides it.
            ValidationScope.IsVisible [MenuIcon] = !is_isolated_page && has_menu_icon && _window_context.IsMasterBehaviorPopover () && _window_context.ShouldEverShowMenuIcon ();

            foreach (var v in _additional_icons) {
                // Each extra icon is asked about separately, so icons can show or hide
                // independently of the page.
                ValidationScope.IsVisible [v] = _window_context.ShouldEverShowAdditionalIcon (v);
            }

            // The window buttons follow only the style flag, not the page or the history.
            ValidationScope.IsVisible [MinimizeIcon, MaximizeIcon, CloseIcon] = AppStyleBase.ShowToolbarWindowIcons;
        }

        /// <summary>
        /// The stack layout receives the full bounds and handles spacing and expansion itself.
        /// </summary>
        protected override void LayoutChildren (double x, double y, double width, double height) {
            _stacklayout.Layout (new Rectangle (x, y, width, height));

        }
    }
}
