using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Shows and edits a shop's department; Create and Edit modes save it the same way.
    /// </summary>
    [DefaultPagePermissions("shop-appuser")]
    public sealed class ShopDepartmentEditPage : RowEditPage<ShopDepartmentModel>
    {
        public ShopDepartmentEditPage(IWindowContext window_context, EditPageMode mode, ShopDepartmentModel shop_department)
            : base(window_context, mode, shop_department, mode == EditPageMode.Edit ? "#edit shop_department" : "#new shop_department")
        {
            AddField("#shop_department_title", r => r.shop_department_title, (r, v) => r.shop_department_title = v);
            AddField("#shop_department_phone1", r => r.shop_department_phone1, (r, v) => r.shop_department_phone1 = v);
            AddField("#shop_department_comment", r => r.shop_department_comment, (r, v) => r.shop_department_comment = v);
        }
    }
}
