/*
 * Header cell showing a string payload as its title, styled as second or first level by the
 * binding item's type.
 */
using ALVITIA.Forms;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    public class StringHeaderCell : SimpleHeaderLayout
    {
        public StringHeaderCell(IWindowContext window_context)
            : base(window_context)
        {
            _title.HorizontalOptions = LayoutOptions.FillAndExpand;
        }

        protected override void _handleBindingContextChanged(object binding_context)
        {
            // group item

            if (binding_context is HeaderItem2<string> group_item)
            {
                _title.FontSize = 14d;
                this.Type = HeaderCellType.SECOND_LEVEL;
                _title.Text = group_item.Payload ?? "";
            }

            // list item

            else if (this.BindingContext is HeaderItem<string> list_item)
            {
                _title.FontSize = 16d;
                this.Type = HeaderCellType.FIRST_LEVEL;
                _title.Text = list_item.Payload ?? "";
            }
        }
    }
}
