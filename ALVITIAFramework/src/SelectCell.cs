/*
 * Cell showing one Option's title on a fixed 56-high row, colored with the option's own color when
 * it has one.
 */
using ALVITIA.Forms;
using ALVITIA.Forms.ViewModels;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    public class SelectCell : CellTypedLayout<Option>
    {
        readonly TextControl _label;

        public SelectCell(IWindowContext window_context)
            : base(window_context)
        {
            var label = new TextControl(window_context);
            label.FontSize = 16d;
            label.VerticalTextAlignment = TextAlignment.Center;
            label.LineBreakMode = LineBreakMode.WordWrap;
            _label = label;
            this.Children.Add(_label);
            this.HeightRequest = 56;
            this.Padding = new Thickness(0, 0, 0, 0);
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            // A fixed request regardless of constraints; the label is indented 10 inside it.
            return new SizeRequest(new Size(200, 56));
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            _label?.Layout(new Rectangle(x + 10, y, width - 10, height));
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
                    // Text contrast follows the background's luminosity: a value above 0.5, such
                    // as 0.8, uses AppStyle.ItemForegroundColor, while 0.5 or lower, such as 0.3,
                    // uses white.
                    _label.TextColorNormal = this.BackgroundColor.Luminosity > .5f ? AppStyle.ItemForegroundColor : Color.White;
                }
                else
                {
                    // Resetting both colors keeps a later SetupCell for an uncolored option from
                    // inheriting the previous option's colors.
                    this.BackgroundColor = Color.Default;
                    _label.TextColorNormal = AppStyle.ItemForegroundColor;
                }
            }
        }
    }
}
