/*
 * Lists the departments of a single shop and opens an edit page to create or view one. The list is
 * rebuilt by querying ShopDepartmentService with the shop's server id and id. New departments are
 * pre-linked to the shop, and the menu comes from the shop's menu definition. Search is turned
 * off.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Query;
using Xamarin.Forms;

namespace ALVITIA.Retail {
	public class ShopDepartmentListPage : ListPage {
		readonly ShopModel shop;

		public ShopDepartmentListPage(IWindowContext window_context, ShopModel shop) : base(window_context, "#shop_departments short", Tables.GetTableName(typeof(ShopDepartmentModel))) {
			this.shop = shop;
		}

		public override async Task<MenuDefinition> GetMenuAsync() {
			return await MenuDefinition_Shop.GetAsync(_window_context, this.shop);
		}

		protected override Task<string> _getTextNoResultsFoundAsync() {
			return Task.FromResult("#no shop_departments found!");
		}
		protected override bool _createValue(string what, out Type page_type, out Func<BasePageControl> page_func) {
			page_type = typeof(ShopDepartmentEditPage);
			// The new department is created in a table instance for the shop's server, with its
			// shop id already set to this shop.
			page_func = () => new ShopDepartmentEditPage(this._window_context, EditPageMode.CREATE, new ShopDepartmentModel(TableInstance.Create(this._wrapper, this.shop.server_id)) { shop_department_shop_id = this.shop.id });
			return true;
		}

		protected override bool _viewValue(Item item, out Type page_type, out Func<BasePageControl> page_func) {
			// The base handler gets the first chance; this page opens the view page only when the
			// base declines and the item is a department.
			var result = base._viewValue(item, out page_type, out page_func);

			if (!result && item is TableItem<ShopDepartmentModel> itemShopDepartment) {
				page_type = typeof(ShopDepartmentEditPage);
				page_func = () => new ShopDepartmentEditPage(_window_context, EditPageMode.VIEW, itemShopDepartment.Payload);
				result = true;
			}

			return result;
		}

		protected override bool _customValue(string type, Item item, out Type page_type, out Func<BasePageControl> page_func) {
			return base._customValue(type, item, out page_type, out page_func);
		}

		protected override async Task<IReadOnlyList<Item>> _updateListInternalAsync() {

			IReadOnlyList<ShopDepartmentModel> model_list = null;
			// If the shop is null, the query is skipped and null is passed to UnWrapList.
			if (shop != null) {
				model_list = Wrapper.Get<ShopDepartmentService>().GetByShopID(shop.server_id, shop.id);
			}

			return ListItemHelper.UnWrapList(model_list);
		}

		protected override bool _isSearchEnabled => false;
	}
}
