using ALVITIA.Forms;

namespace ALVITIA.Framework
{
    /// <summary>
    /// Header of the entries of one day, first or second level by the header item's type.
    /// </summary>
    public class DateHeaderCell : SimpleHeaderLayout
    {
        public DateHeaderCell(IWindowContext window_context)
            : base(window_context)
        {
        }

        protected override void _handleBindingContextChanged(object binding_context)
        {
            if (binding_context is HeaderItem2<DateHeader> group_item)
            {
                _title.FontSize = 14d;
                Type = HeaderCellType.SECOND_LEVEL;
                _title.Text = group_item.Payload?.ToString() ?? string.Empty;
            }
            else if (binding_context is HeaderItem<DateHeader> list_item)
            {
                _title.FontSize = 16d;
                Type = HeaderCellType.FIRST_LEVEL;
                _title.Text = list_item.Payload?.ToString() ?? string.Empty;
            }
        }
    }
}
