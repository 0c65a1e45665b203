using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    /// <summary>
    /// The products (devices) of a shop, or of one of its POS tools, by name. A tap opens the
    /// product, "new" picks a product type first.
    /// </summary>
    [DefaultPagePermissions("product-appuser")]
    public class ProductListPage : ListPage
    {
        private readonly ShopModel _shop;
        private readonly PostoolModel _postool;

        public ProductListPage(IWindowContext window_context, ShopModel shop)
            : this(window_context, shop, null)
        {
        }

        public ProductListPage(IWindowContext window_context, ShopModel shop, PostoolModel postool)
            : base(window_context, "#products", Tables.GetTableName(typeof(ProductModel)))
        {
            _shop = shop;
            _postool = postool;
        }

        public override async Task<MenuDefinition> GetMenuAsync() => await MenuDefinition_Shop.GetAsync(_window_context, _shop);

        protected override Task<string> _getTextNoResultsFoundAsync() => Task.FromResult("#no products found!");

        protected override bool _isSearchEnabled => true;

        protected override bool _createValue(string what, out Type page_type, out Func<BasePageControl> page_func)
        {
            page_type = typeof(TypeProductSelectPage);
            page_func = () => new TypeProductSelectPage(_window_context, new TypeProductSelectOptions(_window_context, _shop.server_id, _shop, _postool));
            return true;
        }

        protected override bool _viewValue(Item item, out Type page_type, out Func<BasePageControl> page_func)
        {
            var result = base._viewValue(item, out page_type, out page_func);
            if (!result && item is TableItem<ProductModel> item_product)
            {
                page_type = typeof(ProductEditPage);
                page_func = () => new ProductEditPage(_window_context, EditPageMode.Edit, item_product.Payload);
                result = true;
            }
            return result;
        }

        protected override Task<IReadOnlyList<Item>> _updateListInternalAsync()
        {
            if (_shop == null)
            {
                return Task.FromResult<IReadOnlyList<Item>>(null);
            }
            var service = Wrapper.Get<ProductService>();
            var products = _postool != null ? service.GetByPostool(_postool) : service.GetByShopID(_shop.server_id, _shop.id);
            IReadOnlyList<Item> items = products
                .OrderBy(p => Table.ToLabelLong(p, "null"))
                .Select(p => (Item)new TableItem<ProductModel>(p))
                .ToList();
            return Task.FromResult(items);
        }
    }
}
