/*
 * Lists the events of one shop as a read-only list page. The shop passed in supplies the menu, the
 * title text, and the server and shop ids used to fetch events from ShopEventService. The page
 * offers neither a new button nor search.
 */
using System.Collections.Generic;
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Forms;
using ALVITIA.Models;
using System.Threading.Tasks;
using ALVITIA.Services;

namespace ALVITIA.Retail
{
	public class ShopEventListPage : ListPage
	{
		readonly ShopModel shop;

		public ShopEventListPage(IWindowContext window_context, ShopModel shop) : base(window_context, "#shop_events")
		{
			this.shop = shop;
		}
		public override async Task<MenuDefinition> GetMenuAsync()
		{
			return await MenuDefinition_Shop.GetAsync(_window_context, shop);
		}

		protected override bool _shouldShowButtonNew()
		{
			return false;
		}

		protected override Task<string> _getTextSuccessAsync()
		{
			return Task.FromResult("#shop_events (".Translate() + shop.shop_name + ")");
		}

		protected override Task<string> _getTextNoResultsFoundAsync()
		{
			return Task.FromResult("#no shop_events found!");
		}

		protected override async Task<IReadOnlyList<Item>> _updateListInternalAsync()
		{
			IReadOnlyList<ShopEventModel> models = null;

			// Events are looked up by both the shop's server_id and id. With no shop, models stays
			// null before it is unwrapped.
			if (shop != null)
				models = Wrapper.Get<ShopEventService>().GetByShopID(shop.server_id, shop.id);

			return models.UnWrapList();
		}

		protected override bool _isSearchEnabled => false;
	}
}
