using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Shows and edits a product (device) of a POS tool. A product made from a type is kept when
    /// the page is left (insert_on_leave). The page shows no sale fields; hide_sale_information is
    /// kept for hooks (page.HideSaleInformation).
    /// </summary>
    [DefaultPagePermissions("product-appuser")]
    public sealed class ProductEditPage : RowEditPage<ProductModel>
    {
        public bool HideSaleInformation { get; }

        public ProductEditPage(IWindowContext window_context, EditPageMode mode, ProductModel product, bool hide_sale_information = false, bool insert_on_leave = false)
            : base(window_context, mode, product, mode == EditPageMode.Edit ? "#edit product" : "#new product")
        {
            HideSaleInformation = hide_sale_information;
            InsertOnLeave = insert_on_leave;
            AddField("#product_imei", r => r.product_imei, (r, v) => r.product_imei = v);
            AddField("#product_status", r => r.product_status, (r, v) => r.product_status = v);
        }
    }
}
