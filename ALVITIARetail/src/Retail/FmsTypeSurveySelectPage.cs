using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
	/// <summary>
	/// The survey types; a type opens the shop's surveys of that type.
	/// </summary>
	[DefaultPagePermissions("fms-appuser")]
	public sealed class FmsTypeSurveySelectPage : ListPage
	{
		private readonly ShopModel _shop;

		public FmsTypeSurveySelectPage(IWindowContext window_context, ShopModel shop)
			: base(window_context, "#fms", Tables.GetTableName(typeof(FmsListTypeSurveyModel)))
		{
			_shop = shop;
		}

		public override async Task<MenuDefinition> GetMenuAsync()
		{
			return await MenuDefinition_Shop.GetAsync(_window_context, _shop);
		}

		protected override bool _isSearchEnabled => false;

		protected override bool _shouldShowButtonNew() => false;

		protected override Task<string> _getTextNoResultsFoundAsync() => Task.FromResult("#no fms_list_type_surveys found!");

		protected override Task<IReadOnlyList<Item>> _updateListInternalAsync()
		{
			return Task.FromResult<IReadOnlyList<Item>>(ListItemHelper.UnWrapList(_wrapper.Get<FmsListTypeSurveyService>().GetAll()));
		}

		protected override bool _viewValue(Item item, out Type page_type, out Func<BasePageControl> page_func)
		{
			if (base._viewValue(item, out page_type, out page_func))
			{
				return true;
			}
			if (item is TableItem<FmsListTypeSurveyModel> type_item)
			{
				page_type = typeof(FmsListSurveysPage);
				page_func = () => new FmsListSurveysPage(_window_context, type_item.Payload, _shop);
				return true;
			}
			return false;
		}
	}
}
