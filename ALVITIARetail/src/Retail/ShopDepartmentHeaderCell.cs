using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Header of the entries of one shop department: its title and floor.
    /// </summary>
    public class ShopDepartmentHeaderCell : SimpleHeaderLayout
    {
        public ShopDepartmentHeaderCell(IWindowContext window_context) : base(window_context)
        {
        }

        protected override void _handleBindingContextChanged(object binding_context)
        {
            if (binding_context is HeaderItem<ShopDepartmentModel> header_item)
            {
                _title.Text = header_item.Payload?.DisplayNameLong ?? string.Empty;
                Type = HeaderCellType.Header;
            }
        }
    }
}
