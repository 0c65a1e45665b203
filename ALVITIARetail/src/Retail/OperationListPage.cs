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
	/// The shop's rollouts (operation shops), latest check-in first; one opens its check-in page.
	/// </summary>
	[DefaultPagePermissions("operation-appuser")]
	public sealed class OperationListPage : ListPage
	{
		private readonly ShopModel _shop;

		public OperationListPage(IWindowContext window_context, ShopModel shop)
			: base(window_context, "#rollouts", Tables.GetTableName(typeof(OperationShopModel)))
		{
			_shop = shop;
		}

		public override async Task<MenuDefinition> GetMenuAsync()
		{
			return await MenuDefinition_Shop.GetAsync(_window_context, _shop);
		}

		protected override bool _isSearchEnabled => false;

		protected override bool _shouldShowButtonNew() => false;

		protected override Task<string> _getTextNoResultsFoundAsync() => Task.FromResult("#no rollouts found!");

		protected override Task<IReadOnlyList<Item>> _updateListInternalAsync()
		{
			var visits = _wrapper.Get<OperationShopService>()
				.GetBy(_shop.server_id, o => o.operation_shop_shop_id == _shop.id)
				.OrderByDescending(o => o.operation_shop_checkin_time);
			return Task.FromResult<IReadOnlyList<Item>>(ListItemHelper.UnWrapList(visits));
		}

		protected override bool _viewValue(Item item, out Type page_type, out Func<BasePageControl> page_func)
		{
			if (base._viewValue(item, out page_type, out page_func))
			{
				return true;
			}
			if (item is TableItem<OperationShopModel> operation_shop_item)
			{
				page_type = typeof(FormCheckinPage);
				page_func = () => new FormCheckinPage(_window_context, new OperationShopFormViewModel(operation_shop_item.Payload));
				return true;
			}
			return false;
		}
	}
}
