using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Shows and edits a shop's contact; Create and Edit modes save it the same way.
    /// </summary>
    [DefaultPagePermissions("shop-appuser")]
    public sealed class ShopContactEditPage : RowEditPage<ShopContactModel>
    {
        public ShopContactEditPage(IWindowContext window_context, EditPageMode mode, ShopContactModel shop_contact)
            : base(window_context, mode, shop_contact, mode == EditPageMode.Edit ? "#edit shop_contact" : "#new shop_contact")
        {
            AddField("#shop_contact_title", r => r.shop_contact_title, (r, v) => r.shop_contact_title = v);
            AddField("#shop_contact_first", r => r.shop_contact_first, (r, v) => r.shop_contact_first = v);
            AddField("#shop_contact_last", r => r.shop_contact_last, (r, v) => r.shop_contact_last = v);
            AddField("#shop_contact_phone", r => r.shop_contact_phone, (r, v) => r.shop_contact_phone = v);
            AddField("#shop_contact_phone2", r => r.shop_contact_phone2, (r, v) => r.shop_contact_phone2 = v);
            AddField("#shop_contact_email", r => r.shop_contact_email, (r, v) => r.shop_contact_email = v);
            AddField("#shop_contact_fax", r => r.shop_contact_fax, (r, v) => r.shop_contact_fax = v);
        }
    }
}
