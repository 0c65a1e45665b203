using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Header of the entries of one division: the division's title.
    /// </summary>
    public class DivisionHeaderCell : SimpleHeaderLayout
    {
        public DivisionHeaderCell(IWindowContext window_context) : base(window_context)
        {
        }

        protected override void _handleBindingContextChanged(object binding_context)
        {
            if (binding_context is HeaderItem<Division> header_item)
            {
                _title.Text = header_item.Payload.division_title;
                Type = HeaderCellType.Header;
            }
        }
    }
}
