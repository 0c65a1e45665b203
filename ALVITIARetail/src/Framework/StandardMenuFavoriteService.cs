/*
 * Decides which menu pages are favorites by combining defaults registered from menu items with
 * per-user overrides stored in settings under menu.userfavorites.<page>. Add must register a page
 * before CanBeFavorite returns true for it. SetFavorite stores an override only when it differs
 * from the registered default. IsFavorite reads the override first and falls back to the default.
 */
using System;
using System.Collections.Generic;
using ALVITIA.Framework.Interfaces;
using ALVITIA.Framework.Extensions;
using ALVITIA.Standard;
using ALVITIA.Forms;
using Xamarin.Essentials;

namespace ALVITIA.Framework
{
	public class StandardMenuFavoriteService : BaseService, IMenuFavoriteService
	{
		public bool IsFavorite(PageType page_name)
		{
			if (page_name.IsDefault)
			{
				return false;
			}

			// A stored Favorite or NotFavorite mode wins. Any other stored value falls through to
			// the registered default, and a page with no registered default counts as a favorite.
			switch ((MenuFavoriteMode)(int)_wrapper.Settings().Get($"menu.userfavorites.{page_name}"))
			{
				case var value when value == MenuFavoriteMode.Favorite:
					return true;

				case var value when value == MenuFavoriteMode.NotFavorite:
					return false;

				default:
					return (SystemFavorites.TryGetValue(page_name, out var mode) ? mode : MenuFavoriteMode.Favorite) switch
					{
						var result when result == MenuFavoriteMode.Favorite => true,
						var result when result == MenuFavoriteMode.NotFavorite => false,
						_ => true,
					};
			}
		}

		public bool CanBeFavorite(PageType page_name)
		{
			return page_name != null && SystemFavorites.ContainsKey(page_name);
		}

		public void SetFavorite(PageType page_name, bool value)
		{
			if (page_name == null)
			{
				return;
			}

			MenuFavoriteMode mode = value ? MenuFavoriteMode.Favorite : MenuFavoriteMode.NotFavorite;

			if (SystemFavorites.TryGetValue(page_name, out MenuFavoriteMode default_mode) && default_mode == mode)
			{
				// Choosing the default clears the override, so a later change to the registered
				// default applies to this page again.
				_wrapper.Settings().Set($"menu.userfavorites.{page_name}", "");
			}
			else
			{
				_wrapper.Settings().Set($"menu.userfavorites.{page_name}", (int)mode);
			}
		}

		public bool IsFavorite(MenuItem? menu_item)
		{
			// A null item or page type is replaced by a new PageType, so these overloads never
			// pass null on.
			return IsFavorite(menu_item?.PageType ?? new PageType());
		}

		public bool CanBeFavorite(MenuItem? menu_item)
		{
			return CanBeFavorite(menu_item?.PageType ?? new PageType());
		}

		public void SetFavorite(MenuItem? menu_item, bool isFavorite)
		{
			SetFavorite(menu_item?.PageType ?? new PageType(), isFavorite);
		}

		public readonly Dictionary<PageType, MenuFavoriteMode> SystemFavorites = new Dictionary<PageType, MenuFavoriteMode>();

		public void Add(IReadOnlyList<MenuItem> tabItems)
		{
			foreach (MenuItem item in tabItems)
			{
				PageType page_name = item.PageType;
				if (page_name != null)
				{
					// On iOS every registered page defaults to favorite, whatever the item's own
					// mode. A later registration of the same page overwrites an earlier one.
					if (Platform.Is(OperatingSystem.iOS))
					{
						SystemFavorites[page_name] = MenuFavoriteMode.Favorite;
					}
					else
					{
						SystemFavorites[page_name] = item.DefaultFavoriteMode;
					}
				}
			}
		}
	}
}
