/*
 * Option cell with a font icon on the left and the title beside it. SetupCell sets the icon's
 * visibility from whether the option carries a FontIcon param. LayoutChildren reads that
 * visibility to place the label, so the label shifts left when there is no icon. Colors follow the
 * same luminosity rule as SelectCell.
 */
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Forms.ViewModels;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    public class SelectCellWithIcon : CellTypedLayout<Option>
    {
        readonly bool _images_enabled;
        readonly TextControl _label;
        readonly IconControl _icon;

        public SelectCellWithIcon
        (
            IWindowContext window_context
        )
            : base(window_context)
        {
            // Always true here, so only the presence of the FontIcon param decides whether the
            // icon shows.
            _images_enabled = true;

            // label

            var label = new TextControl(window_context);
            label.FontSize = 16d;
            label.VerticalTextAlignment = TextAlignment.Center;
            label.LineBreakMode = LineBreakMode.WordWrap;
            _label = label;

            // icon

            var icon = new IconControl(window_context)
            {
                SizeRequest = 56,
            };
            icon.BackgroundColor = AppStyle.PageBackgroundColor;
            _icon = icon;

            // add

            this.Children.Add(_label);
            this.Children.Add(_icon);

            // setup height and padding

            this.HeightRequest = 56;
            this.Padding = new Thickness(0, 0, 0, 0);
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            // A fixed request whose height matches the icon's SizeRequest of 56.
            return new SizeRequest(new Size(200, 56));
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // When the icon shows, its 56-wide column comes first and the label starts 20 after
            // it: for width 360 the label starts at x+76 and is 284 wide. Without the icon, the
            // label starts at x+20.
            if (_icon?.IsVisible ?? false)
            {
                var icon_size = _icon.SizeRequest;
                _icon?.Layout(new Rectangle(x, y, icon_size, height));
                _label?.Layout(new Rectangle(x + icon_size + 20, y, width - icon_size - 20, height));
            }
            else
            {
                _label?.Layout(new Rectangle(x + 20, y, width - 20, height));
            }
        }

        protected override void SetupCell()
        {
            var item = this.BindingContext;
            if (item != null)
            {
                _label.Text = item.Title;

                if (item.Color != null)
                {
                    this.BackgroundColor = item.Color.ToXamarinColor();
                    _label.TextColorNormal = this.BackgroundColor.Luminosity > .5f ? AppStyle.ItemForegroundColor : Color.White;
                }
                else
                {
                    this.BackgroundColor = Color.Default;
                    _label.TextColorNormal = AppStyle.ItemForegroundColor;
                }

                // icon

                if (item.GetParam<FontIcon>() != null && _images_enabled)
                {
                    _icon.FontIcon = item.GetParam<FontIcon>();
                    // Visibility set through ValidationScope is what LayoutChildren tests to
                    // choose between its two arrangements.
                    ValidationScope.IsVisible[_icon] = true;
                }
                else
                {
                    ValidationScope.IsVisible[_icon] = false;
                }
            }
        }
    }
}
