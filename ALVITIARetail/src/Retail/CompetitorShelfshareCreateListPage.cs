using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Standard;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
	/// <summary>
	/// Enters today's shelf share (percent) of each competitor of one shop department; saving
	/// stores one shelf share row per competitor with a value and goes back.
	/// </summary>
	[DefaultPagePermissions("competitor-appuser")]
	public sealed class CompetitorShelfshareCreateListPage : PageControl
	{
		private readonly ShopModel _shop;
		private readonly List<(CompetitorModel competitor, TextEditControl entry)> _rows = new List<(CompetitorModel, TextEditControl)>();

		public CompetitorShelfshareCreateListPage(IWindowContext window_context, ShopModel shop, ShopDepartmentModel shop_department)
			: base(window_context, "#competitor shelfshares")
		{
			_shop = shop;
			var table = new ResponsiveTable(window_context) { Padding = new Thickness(10), Spacing = 10 };
			foreach (var competitor in _wrapper.Get<CompetitorService>().GetByShopDepartmentID(shop_department.server_id, shop_department.id))
			{
				var entry = new TextEditControl(window_context) { Keyboard = Keyboard.Numeric, Placeholder = "%" };
				_rows.Add((competitor, entry));
				table.Add(new ResponsiveHeaderCell(window_context) { Text = competitor.competitor_title });
				table.Add(new ResponsiveDataCell(window_context) { Content = entry });
			}
			table.Add(new ResponsiveCell(window_context)
			{
				Always = 100,
				Content = new TextButton(window_context)
				{
					Text = "#save".Translate(),
					ColorType = ColorType.Success,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					ClickedCommand = new AsyncCommand(SaveAsync),
				},
			});
			Content = new ScrollView { Content = table };
		}

		public override async Task<MenuDefinition> GetMenuAsync()
		{
			return await MenuDefinition_Shop.GetAsync(_window_context, _shop);
		}

		/// <summary>
		/// Rows left empty or not a number between 0 and 100 are skipped.
		/// </summary>
		public async Task SaveAsync()
		{
			var now = UnixTimestamp.Now;
			foreach (var (competitor, entry) in _rows)
			{
				if (!uint.TryParse(entry.Text?.Trim(), out var share) || share > 100)
				{
					continue;
				}
				var row = new CompetitorShelfshareModel(DatabaseSchema.TableInstance.Create(_wrapper, _shop.server_id))
				{
					competitor_shelfshare_competitor_id = competitor.id,
					competitor_shelfshare_shop_id = _shop.id,
					competitor_shelfshare_date = now,
					competitor_shelfshare_share = share,
				};
				await row.SaveAsync();
			}
			await _window_context.GetNavigation().NavigateBackAsync();
		}
	}
}
