/*
 * Master toolbar with a leading back or close icon, followed by title and version labels that
 * split the remaining width evenly. Both icons send a back press to the window context. Each
 * orientation or history notification refills the label texts, which stay empty until the first
 * one arrives. It also picks the visible icon and the padding from popover mode, history and
 * platform, and LayoutChildren sizes the leading slot from whichever icon is visible.
 */
using System.Collections.Immutable;
using System.Linq;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
    public sealed class MasterToolbar_Standard : BaseMasterToolbar
    {
        private readonly IconButton BackIcon;
        private readonly WindowIconButton CloseIcon;
        private readonly TextControl TitleLabel;
        private readonly TextControl VersionLabel;

        public MasterToolbar_Standard( IWindowContext window_context ) : base(window_context)
        {
            var idiom = Device.Idiom;
            // Every idiom other than phone gets 20 extra units of back button width.
            var back_button_padding = (idiom is TargetIdiom.Phone) ? 0 : 20;

            BackIcon = new IconButton( window_context, true )
            {
                FontIcon = AssetsForms.FONT_ICON_ARROW_BACK_WHITE, 
                SizeRequest = AppStyleBase.ToolbarHeight,
                WidthRequest = AppStyleBase.ToolbarHeight + back_button_padding,
                BackgroundColorNormal = AppStyleBase.ToolbarBackgroundColorDarker,
                FontSize = AppStyleBase.ToolbarHeight * 0.7,
            };

            CloseIcon = new WindowIconButton( window_context )
            {
                Kind = WindowIconControlKind.CLOSE, 
                SizeRequest = AppStyleBase.ToolbarHeight,
                BackgroundColorNormal = AppStyleBase.ToolbarBackgroundColorDarker,
                FontSize = AppStyleBase.ToolbarHeight * 0.5,
                AutomationId = "close-icon",
                StyleId = "close-icon",
            };


            TitleLabel = new TextControl( window_context )
            {
                TextColorNormal = AppStyleBase.ToolbarForegroundColor,
                Text = string.Empty,
                FontSize = AppStyleBase.ToolbarFontSize,
                FontAttributes = AppStyleBase.ToolbarFontAttributes,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = AppStyleBase.ToolbarHeight,
            };

            VersionLabel = new TextControl( window_context )
            {
                TextColorNormal = AppStyleBase.ToolbarForegroundColor,
                Text = string.Empty,
                FontSize = AppStyleBase.ToolbarFontSize,
                FontAttributes = AppStyleBase.ToolbarFontAttributes,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.End,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = AppStyleBase.ToolbarHeight,
            };


            // Back and close do the same thing; they differ only in their icon and in when they
            // are shown.
            BackIcon.ClickedCommand = new Command( () => { _window_context.SendBackPressed(); } );
            CloseIcon.ClickedCommand = new Command( () => { _window_context.SendBackPressed(); } );


            BackgroundColor = AppStyleBase.ToolbarBackgroundColorDarker;
            HeightRequest = AppStyleBase.ToolbarHeight;
            
            Children.Add( BackIcon );
            Children.Add( CloseIcon );
            Children.Add( TitleLabel );
            Children.Add( VersionLabel );
        }

        public override void SendDeviceOrientationChanged( DeviceOrientation orientation )
        {
            _updateVisibility();
        }

        public override void SendHistoryChanged( ImmutableArray<BasePageControl> history )
        {
            _updateVisibility();
        }

        private void _updateVisibility()
        {
            TitleLabel.Text = global::Platform.ApplicationDetails.AppTitleShort;
            VersionLabel.Text = global::Platform.MSBuild.AppVersionName;

            // History is read from the window context here, not from the argument passed to
            // SendHistoryChanged. In popover mode the close icon shows only on an iOS user
            // interface, and Padding is left as it was.
            if ( _window_context.IsMasterBehaviorPopover() )
            {
                Properties.ValidationScope.IsVisible[CloseIcon] = global::Platform.Is( UserInterface.iOS );
                Properties.ValidationScope.IsVisible[BackIcon] = false;
            }
            else if ( _window_context.GetHistory().Any() )
            {
                Properties.ValidationScope.IsVisible[CloseIcon] = false;
                Properties.ValidationScope.IsVisible[BackIcon] = true;
                Padding = new Thickness( 0, 0, 10, 0 );
            }
            else
            {
                // With empty history the close icon shows only on an iOS user interface, with 10
                // units of padding on both sides.
                Properties.ValidationScope.IsVisible[CloseIcon] = global::Platform.Is( UserInterface.iOS );
                Properties.ValidationScope.IsVisible[BackIcon] = false;
                Padding = new Thickness( 10, 0, 10, 0 );
            }
        }

        protected override void LayoutChildren( double x, double y, double width, double height )
        {
            // The leading slot takes the back icon's width if it is visible, else the close
            // icon's, else 0. Both icons get this same slot, so the hidden one does not shift the
            // labels.
            var back_icon_width = BackIcon.IsVisible ? BackIcon.WidthRequest : CloseIcon.IsVisible ? CloseIcon.WidthRequest : 0;
            // The 10 + 10 are the gaps before the title and after the version label. For example,
            // width 400 with a visible back icon of width 70 gives an inner width of 310: the
            // title sits at x 80 with width 155, and the version at x 235 with width 155, ending
            // 10 short of the right edge.
            var inner_width = width - back_icon_width - (10 + 10);
            var label_width = inner_width * 0.50;
            var version_width = inner_width * 0.50;

            BackIcon.Layout( new Rectangle( 0, 0, back_icon_width, height ) );
            CloseIcon.Layout( new Rectangle( 0, 0, back_icon_width, height ) );
            TitleLabel.Layout( new Rectangle( 10 + back_icon_width, 0, label_width, height ) );
            VersionLabel.Layout( new Rectangle( 10 + back_icon_width + label_width, 0, version_width, height ) );
        }

        protected override SizeRequest OnMeasure( double widthConstraint, double heightConstraint )
        {
            // Fixed request, 200 wide and one toolbar height tall, whatever the constraints.
            return new SizeRequest( new Size( 200, AppStyleBase.ToolbarHeight ) );
        }
    }
}
