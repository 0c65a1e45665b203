/*
 * Master toolbar variant without icons: a title label on the left half and a right-aligned version
 * label on the right half, over a darkened toolbar background. Orientation and history
 * notifications only refresh the two texts, which stay empty until the first notification arrives,
 * and nothing here changes any child's visibility.
 */
using System.Collections.Immutable;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
    public sealed class MasterToolbar_iOS : BaseMasterToolbar
    {
        private readonly TextControl TitleLabel;
        private readonly TextControl VersionLabel;

        public MasterToolbar_iOS( IWindowContext window_context ) : base(window_context)
        {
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

            // The background is derived from ToolbarBackgroundColor through ToDarkerColor, not
            // taken from ToolbarBackgroundColorDarker as in the standard toolbar.
            BackgroundColor = AppStyleBase.ToolbarBackgroundColor.ToDarkerColor( 0.2 );
            VerticalOptions = LayoutOptions.Start;
            HeightRequest = AppStyleBase.ToolbarHeight;

            Children.Add( TitleLabel );
            Children.Add( VersionLabel );
        }

        public override void SendDeviceOrientationChanged( DeviceOrientation device_orientation )
        {
            _updateVisibility();
        }

        public override void SendHistoryChanged( ImmutableArray<BasePageControl> history )
        {
            _updateVisibility();
        }

        /// <summary>
        /// This only sets the title and version texts; the notification arguments are ignored.
        /// </summary>
        private void _updateVisibility()
        {
            TitleLabel.Text = global::Platform.ApplicationDetails.AppTitleShort;
            VersionLabel.Text = global::Platform.MSBuild.AppVersionName;
        }

        protected override void OnSizeAllocated( double width, double height )
        {
            base.OnSizeAllocated( width, height );
        }

        protected override void LayoutChildren( double x, double y, double width, double height )
        {
            // Ten units are kept at each end. With width 320 the inner width is 300, so the title
            // gets x 10 and width 150, and the version gets x 160 and width 150.
            var inner_width = width - 10 - 10;
            var label_width = inner_width * 0.50;
            var version_width = inner_width * 0.50;

            TitleLabel.Layout( new Rectangle( 10, 0, label_width, height ) );
            VersionLabel.Layout( new Rectangle( 10 + label_width, 0, version_width, height ) );
        }

        protected override SizeRequest OnMeasure( double widthConstraint, double heightConstraint )
        {
            // Fixed request of 200 by one toolbar height, independent of the constraints.
            return new SizeRequest( new Size( 200, AppStyleBase.ToolbarHeight ) );
        }
    }
}
