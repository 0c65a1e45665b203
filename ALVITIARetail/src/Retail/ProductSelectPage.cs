/*
 * Turns the product list into a picker: viewing a row or running any custom action on it raises
 * ProductSelected with that row's product and returns no page to open, the "new" button is hidden,
 * and every loaded row has custom icons turned off.
 */
namespace ALVITIA.Retail
{
	using ALVITIA.AppFramework.Controls;
	using ALVITIA.DatabaseSchema;
	using ALVITIA.Framework;
	using ALVITIA.Forms;
	using ALVITIA.Models;
	using ALVITIA.Retail.Models;
	using System;
	using System.Collections.Generic;
	using System.Threading.Tasks;

	public class ProductSelectPage : ProductListPage
	{
		/// <summary>
		/// Subscribers receive this page and the chosen product; with no subscriber a selection is
		/// dropped.
		/// </summary>
		public EventHandler<ProductModel> ProductSelected;

		public ProductSelectPage(IWindowContext window_context, ShopModel shop)
			: base(window_context, shop)
		{
		}

		public ProductSelectPage(IWindowContext window_context, ShopModel shop, PostoolModel postool)
			: base(window_context, shop, postool)
		{
		}

		protected override bool _shouldShowButtonNew()
		{
			return false;
		}

		protected override bool _viewValue(Item item, out Type page_type, out Func<BasePageControl> page_func)
		{
			// Rows that are not product rows or carry no product raise nothing.
			TableItem<ProductModel> pitem = item as TableItem<ProductModel>;

			if (pitem?.Payload != null)
			{
				SendSelected(pitem.Payload);
			}

			page_type = null;
			page_func = null;

			// False with both outputs null supplies no page to navigate to.
			return false;
		}

		/// <summary>
		/// The action type is not examined, so every custom action behaves like viewing.
		/// </summary>
		protected override bool _customValue(string type, Item item, out Type page_type, out Func<BasePageControl> page_func)
		{
			TableItem<ProductModel> pitem = item as TableItem<ProductModel>;

			if (pitem?.Payload != null)
			{
				SendSelected(pitem.Payload);
			}

			page_type = null;
			page_func = null;

			return false;
		}

		private void SendSelected(ProductModel product)
		{
			this.ProductSelected?.Invoke(this, product);
		}

		protected override async Task<IReadOnlyList<Item>> _updateListInternalAsync()
		{
			IReadOnlyList<Item> list = await base._updateListInternalAsync();

			// Runs over the list the base class loaded; an empty list is returned as is.
			foreach (Item item in list)
			{
				item.SetParam<Boolean>(ItemLayout.DisableCustomIconsFlag, true);
			}

			return list;
		}
	}
}
