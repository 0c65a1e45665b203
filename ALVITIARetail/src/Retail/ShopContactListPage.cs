/*
 * Shows the contacts of one shop as a list page and opens an edit page to create or view a
 * contact. The base list page calls the overridden hooks: the update hook loads the contacts
 * through a contact service using the shop's server_id and id, the create hook builds a new
 * contact tied to the shop, and the view hook falls back to a view-mode edit page. Search is
 * turned off.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Network;
using ALVITIA.Retail.Service;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    public class ShopContactListPage : ListPage
    {
        private readonly ShopModel shop;

        public ShopContactListPage(IWindowContext window_context, ShopModel shop) : base(window_context, "#shop_contacts", Tables.GetTableName(typeof(ShopContactModel)))
        {
            this.shop = shop;
        }

        public async override Task<MenuDefinition> GetMenuAsync()
        {
            return await MenuDefinition_Shop.GetAsync(_window_context, shop);
        }
        protected async override Task<string> _getTextNoResultsFoundAsync()
        {
            return await Task.FromResult<string>("#no shop_contacts found!");
        }

        protected override bool _createValue(string what, out Type page_type, out Func<BasePageControl> page_func)
        {
            page_type = typeof(ShopContactEditPage);
            // The page is built only when the delegate runs, and the new contact's table instance
            // is created for the shop's server with shop_id preset, so it belongs to this shop.
            page_func = () => new ShopContactEditPage(_window_context, EditPageMode.Create, new ShopContactModel(TableInstance.Create(_wrapper, shop.server_id))
            {
                shop_id = shop.id
            });

            return true;
        }

        protected override bool _viewValue(Item item, out Type page_type, out Func<BasePageControl> page_func)
        {
            // The base handler gets the first chance, and its outputs are kept when it returns
            // true or when the item is not a ShopContactModel item.
            var result = base._viewValue(item, out page_type, out page_func);
            if (!result)
            {
                var itemShopContact = item as TableItem<ShopContactModel>;
                if (itemShopContact != null)
                {
                    page_type = typeof(ShopContactEditPage);
                    page_func = () => new ShopContactEditPage(_window_context, EditPageMode.View, itemShopContact.Payload);
                    result = true;
                }
            }

            return result;
        }

        protected override async Task<IReadOnlyList<Item>> _updateListInternalAsync()
        {
            IReadOnlyList<ShopContactModel> model = null;

            // With a null shop, model stays null and is passed to UnWrapList as it is.
            if (shop != null)
            {
                var service = Wrapper.Get<ShopContactService>();

                model = service.GetByShopID(shop.server_id, shop.id);
            }


            return ListItemHelper.UnWrapList(model);
        }

        protected override bool _isSearchEnabled
        {
            get
            {
                return false;
            }
        }
    }
}
