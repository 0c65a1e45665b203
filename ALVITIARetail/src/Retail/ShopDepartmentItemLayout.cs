using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    /// <summary>
    /// List cell of a shop department: title and floor in bold, phone and comment.
    /// </summary>
    public sealed class ShopDepartmentItemLayout : ItemLayout<ShopDepartmentModel>
    {
        public ShopDepartmentItemLayout(IWindowContext window_context) : base(window_context, true)
        {
        }

        protected override void InitializeCell()
        {
            _builder.AddText(0, 0, 1, 2, (it, o, row) => { o.Text = row.DisplayNameLong; }, o => { o.FontAttributes = FontAttributes.Bold; });
            _builder.AddTextWithHeader(1, 0, "#shop_department_phone1: ", (it, o, row) => { o.Text = row.shop_department_phone1; });
            _builder.AddText(2, 0, 1, 2, (it, o, row) => { o.Text = row.shop_department_comment; }, only_if_not_empty: true);
        }
    }
}
