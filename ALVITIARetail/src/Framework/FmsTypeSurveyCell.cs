/*
 * Renders one list row for a survey type: a small icon in a fixed left column and a text label
 * filling the rest. The views are built once in the constructor, and SetupCell refills them from
 * the bound item.
 */
using ALVITIA;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Models;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    public class FmsTypeSurveyCell : CellTypedItemLayout<FmsListTypeSurveyModel>
    {
        private Grid grid;
        private TextControl label;
        private CachedImageControl image;

        public FmsTypeSurveyCell(IWindowContext window_context) : base(window_context)
        {
            label = new TextControl(window_context)
            {
                FontSize = 16,
                VerticalTextAlignment = TextAlignment.Center
            };

            image = new CachedImageControl(window_context)
            {
                HeightRequest = 28,
                WidthRequest = 28,
                DownsampleToViewSize = true,
                RetryCount = 0,
                RetryDelay = 250,
                BitmapOptimizations = false,
                Opacity = 0.7,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };

            // The 64-unit first column gives the 28x28 icon room next to the 20-unit side padding,
            // and the star column takes the remaining width.
            grid = new Grid()
            {
                HeightRequest = 48,
                ColumnDefinitions =
                {
                    new ColumnDefinition(){ Width = new GridLength(64, GridUnitType.Absolute) },
                    new ColumnDefinition(){ Width = new GridLength(1, GridUnitType.Star) }
                },
                Padding = new Thickness(20, 5, 20, 5)
            };

            grid.Children.Add(image, 0, 0);
            grid.Children.Add(label, 1, 0);

            Content = grid;
        }

        protected override void SetupCell()
        {
            // Any other binding context leaves the label and icon as they were.
            if (BindingContext is TableItem<FmsListTypeSurveyModel> bctx)
            {
                var item = bctx.Payload;

                label.Text = DatabaseSchema.Table.ToLabelLong(item, "null");
                label.TextColorNormal = AppStyle.ItemForegroundColor;

                var m = item.Icon;

                image.Resource = m;
                // The icon is marked visible in the validation scope each time a row is set up,
                // even when Icon is empty.
                ValidationScope.IsVisible[image] = true;
            }
        }
    }
}
