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
	/// The shop's competitor shelf shares, newest first; "new" picks a department and enters the
	/// shares of its competitors.
	/// </summary>
	[DefaultPagePermissions("competitor-appuser")]
	public sealed class CompetitorShelfsharePage : ListPage
	{
		private readonly ShopModel _shop;

		public CompetitorShelfsharePage(IWindowContext window_context, ShopModel shop)
			: base(window_context, "#competitor shelfshares", Tables.GetTableName(typeof(CompetitorShelfshareModel)))
		{
			_shop = shop;
		}

		public override async Task<MenuDefinition> GetMenuAsync()
		{
			return await MenuDefinition_Shop.GetAsync(_window_context, _shop);
		}

		protected override bool _isSearchEnabled => false;

		protected override Task<string> _getTextNoResultsFoundAsync() => Task.FromResult("#no competitor shelfshares found!");

		protected override Task<IReadOnlyList<Item>> _updateListInternalAsync()
		{
			var shares = _wrapper.Get<CompetitorShelfshareService>()
				.GetBy(_shop.server_id, s => s.competitor_shelfshare_shop_id == _shop.id)
				.OrderByDescending(s => s.competitor_shelfshare_date);
			return Task.FromResult<IReadOnlyList<Item>>(ListItemHelper.UnWrapList(shares));
		}

		protected override bool _createValue(string what, out Type page_type, out Func<BasePageControl> page_func)
		{
			page_type = typeof(CompetitorShelfshareShopDepartmentSelectPage);
			page_func = () => new CompetitorShelfshareShopDepartmentSelectPage(_window_context, _shop);
			return true;
		}
	}
}
