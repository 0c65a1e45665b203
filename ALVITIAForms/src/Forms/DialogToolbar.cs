/*
 * Builds a fixed-height horizontal toolbar for dialogs holding a single title label in the toolbar
 * colors and font. DialogContainerLayout recognizes it by type and reserves its height at the top.
 */
using Xamarin.Forms;

namespace ALVITIA.Forms
{
    public sealed class DialogToolbar : StackLayout
    {
        private readonly TextControl TitleLabel;

        public DialogToolbar( IWindowContext window_context, string title )
        {
            var idiom = Device.Idiom;

            // A null title is shown as an empty string, and the label is as tall as the toolbar.
            TitleLabel = new TextControl( window_context )
            {
                TextColorNormal = AppStyleBase.ToolbarForegroundColor,
                Text = title ?? string.Empty,
                FontSize = AppStyleBase.ToolbarFontSize,
                FontAttributes = AppStyleBase.ToolbarFontAttributes,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = AppStyleBase.ToolbarHeight,
            };

            BackgroundColor = AppStyleBase.ToolbarBackgroundColor;
            Orientation = StackOrientation.Horizontal;
            VerticalOptions = LayoutOptions.Start;
            HeightRequest = AppStyleBase.ToolbarHeight;
            // Ten units of horizontal padding on each side keep the title off the edges; there is
            // no vertical padding, so the label keeps the full toolbar height.
            Padding = new Thickness( 10, 0, 10, 0 );

            Children.Add( TitleLabel );
        }
    }
}
