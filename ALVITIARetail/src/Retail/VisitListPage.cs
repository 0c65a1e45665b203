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
	/// The shop's visits, newest plan date first; a visit opens its check-in page.
	/// </summary>
	[DefaultPagePermissions("visit-appuser")]
	public sealed class VisitListPage : ListPage
	{
		private readonly ShopModel _shop;

		public VisitListPage(IWindowContext window_context, ShopModel shop)
			: base(window_context, "#visits", Tables.GetTableName(typeof(VisitModel)))
		{
			_shop = shop;
		}

		public override async Task<MenuDefinition> GetMenuAsync()
		{
			return await MenuDefinition_Shop.GetAsync(_window_context, _shop);
		}

		protected override bool _isSearchEnabled => false;

		protected override bool _shouldShowButtonNew() => false;

		protected override Task<string> _getTextNoResultsFoundAsync() => Task.FromResult("#no visits found!");

		protected override Task<IReadOnlyList<Item>> _updateListInternalAsync()
		{
			var visits = _wrapper.Get<VisitService>()
				.GetBy(_shop.server_id, v => v.visit_shop_id == _shop.id)
				.OrderByDescending(v => v.visit_plan_date);
			return Task.FromResult<IReadOnlyList<Item>>(ListItemHelper.UnWrapList(visits));
		}

		protected override bool _viewValue(Item item, out Type page_type, out Func<BasePageControl> page_func)
		{
			if (base._viewValue(item, out page_type, out page_func))
			{
				return true;
			}
			if (item is TableItem<VisitModel> visit_item)
			{
				page_type = typeof(FormCheckinPage);
				page_func = () => new FormCheckinPage(_window_context, new VisitFormViewModel(visit_item.Payload));
				return true;
			}
			return false;
		}
	}
}
