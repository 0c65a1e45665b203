/*
 * List cell that shows an item's payload as translated, word-wrapped text, indented by 10 and
 * fixed at 56 high.
 */
using ALVITIA.Forms;
using ALVITIA.Forms.ViewModels;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    public class MessageCell : CellTypedLayout<Item>
    {
        readonly TextControl _label;

        public MessageCell(IWindowContext window_context)
            : base(window_context)
        {
            var label = new TextControl(window_context);
            label.VerticalTextAlignment = TextAlignment.Center;
            label.LineBreakMode = LineBreakMode.WordWrap;
            _label = label;
            this.Children.Add(_label);
            this.HeightRequest = 56;
            this.Padding = new Thickness(0, 0, 0, 0);
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            // Ignores the constraints and always requests 200 by 56, so long text wraps within
            // that height instead of growing the cell.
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
                // A null payload or a null ToString result shows an empty string.
                _label.Text = item.Payload?.ToString()?.Translate() ?? "";
            }
        }
    }
}
