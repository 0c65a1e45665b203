using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    /// <summary>
    /// List cell of a shop event: title in bold, its category and the message.
    /// </summary>
    public sealed class ShopEventItemLayout : ItemLayout<ShopEventModel>
    {
        public ShopEventItemLayout(IWindowContext window_context) : base(window_context, true)
        {
        }

        protected override void InitializeCell()
        {
            _builder.AddText(0, 0, 1, 2, (it, o, row) => { o.Text = row.shop_event_title; }, o => { o.FontAttributes = FontAttributes.Bold; });
            _builder.AddText(1, 0, 1, 2, (it, o, row) => { o.Text = row.shop_event_category; }, only_if_not_empty: true);
            _builder.AddText(2, 0, 1, 2, (it, o, row) => { o.Text = row.shop_event_message; }, only_if_not_empty: true);
        }
    }
}
