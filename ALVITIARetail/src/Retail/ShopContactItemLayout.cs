using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    /// <summary>
    /// List cell of a shop contact: name in bold, function, phone numbers and e-mail.
    /// </summary>
    public sealed class ShopContactItemLayout : ItemLayout<ShopContactModel>
    {
        public ShopContactItemLayout(IWindowContext window_context) : base(window_context, true)
        {
        }

        protected override void InitializeCell()
        {
            _builder.AddText(0, 0, 1, 2, (it, o, row) => { o.Text = (row.shop_contact_title + " " + row.shop_contact_first + " " + row.shop_contact_last).Trim(); }, o => { o.FontAttributes = FontAttributes.Bold; });
            _builder.AddText(1, 0, 1, 2, (it, o, row) => { o.Text = row.shop_contact_type; }, only_if_not_empty: true);
            _builder.AddTextWithHeader(2, 0, "#shop_contact_phone: ", (it, o, row) => { o.Text = row.shop_contact_phone; });
            _builder.AddTextWithHeader(2, 1, "#shop_contact_phone2: ", (it, o, row) => { o.Text = row.shop_contact_phone2; });
            _builder.AddTextWithHeader(3, 0, "#shop_contact_email: ", (it, o, row) => { o.Text = row.shop_contact_email; });
        }
    }
}
