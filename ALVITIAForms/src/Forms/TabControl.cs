/*
 * Shows one menu item as a tab icon button whose tap forwards to the item. The size request
 * follows the allocated height, and the icon font is 60% of it, so a height of 50 gives a font
 * size of 30. The tab is hidden when the item can be a favorite but is not one.
 */
using System.Diagnostics.CodeAnalysis;
using Xamarin.Forms;
using ALVITIA.Forms.Properties;

namespace ALVITIA.Forms
{
	public sealed class TabControl : IconButton
	{
		public TabControl(IWindowContext window_context, MenuItem item) : base(window_context, true)
		{
			_item = item;
			AutomationId = "tab_" + item.Id;
			StyleId = "tab_" + item.Id;

			// The command captures the item, so every tap goes to the same menu item.
			ClickedCommand = new Command(() => { _item.SendTapped(); });

			if (item.FontIcon != null)
			{
				FontIcon = item.FontIcon;
			}

			double size = AppStyleBase.TabPanelHeight;
			SizeRequest = (int) size;

			IconControl.FontSize = size * 0.6;

			BackgroundColorNormal = AppStyleBase.ToolbarBackgroundColor;

			// Visible when the item cannot be a favorite, or when it is a favorite.
			LayoutScope.IsVisible[this] = !Wrapper.Get<IMenuFavoriteService>().CanBeFavorite(item) || Wrapper.Get<IMenuFavoriteService>().IsFavorite(item);
		}

		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);

			// Re-sizes the request and icon each layout, overriding the initial TabPanelHeight
			// values.
			SizeRequest = (int) height;
			IconControl.FontSize = height * 0.6;
		}

		public bool EqualsPageType(PageType page_type)
		{
			return _item.EqualsPageType(page_type);
		}

		private readonly MenuItem _item;
	}
}
