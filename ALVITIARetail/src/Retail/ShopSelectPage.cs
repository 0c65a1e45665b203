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
	/// The shop picked on a ShopSelectPage.
	/// </summary>
	public sealed class ShopSelectedEventArgs : EventArgs
	{
		public ShopModel NewShop { get; }

		public ShopSelectedEventArgs(ShopModel new_shop)
		{
			NewShop = new_shop;
		}
	}

	/// <summary>
	/// Picks a shop: the shops with search; a tap raises ShopSelected (the handler navigates back).
	/// </summary>
	public sealed class ShopSelectPage : ListPage
	{
		/// <summary>
		/// At most this many shops are listed before a search narrows them.
		/// </summary>
		private const int MaxShops = 500;

		public event EventHandler<ShopSelectedEventArgs> ShopSelected;

		public ShopSelectPage(IWindowContext window_context)
			: base(window_context, "#select shop", Tables.GetTableName(typeof(ShopModel)))
		{
		}

		protected override bool _isSearchEnabled => true;

		protected override bool _shouldShowButtonNew() => false;

		protected override Task<string> _getTextNoResultsFoundAsync() => Task.FromResult("#no shops found!");

		protected override Task<IReadOnlyList<Item>> _updateListInternalAsync()
		{
			return Task.FromResult<IReadOnlyList<Item>>(ListItemHelper.UnWrapList(_wrapper.Get<ShopService>().AllShops(MaxShops)));
		}

		protected override bool _viewValue(Item item, out Type page_type, out Func<BasePageControl> page_func)
		{
			page_type = null;
			page_func = null;
			if (item is TableItem<ShopModel> shop_item)
			{
				ShopSelected?.Invoke(this, new ShopSelectedEventArgs(shop_item.Payload));
			}
			return false;
		}
	}
}
