using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    /// <summary>
    /// List cell of a user's address: name in bold, street and town.
    /// </summary>
    public sealed class UserAddressItemLayout : ItemLayout<UserAddressModel>
    {
        public UserAddressItemLayout(IWindowContext window_context) : base(window_context, true)
        {
        }

        protected override void InitializeCell()
        {
            _builder.AddText(0, 0, 1, 2, (it, o, row) => { o.Text = (row.user_address_name + " " + row.user_address_name_more).Trim(); }, o => { o.FontAttributes = FontAttributes.Bold; });
            _builder.AddText(1, 0, 1, 2, (it, o, row) => { o.Text = (row.user_address_addr_street + " " + row.user_address_addr_street2).Trim(); }, only_if_not_empty: true);
            _builder.AddText(2, 0, 1, 2, (it, o, row) => { o.Text = (row.user_address_addr_zip + " " + row.user_address_addr_city).Trim(); }, only_if_not_empty: true);
        }
    }
}
