/*
 * Builds the navigation menu for one shop inside one window and keeps it in a static cache.
 * GetAsync looks up or creates the instance under a key made of the window id and the shop id,
 * then awaits InitializeAsync before returning it. The _initializeAsync override fills a side-menu
 * section and a tab list with shop pages. Each entry holds a lambda that builds its page bound to
 * _shop. Expression hooks may then insert extra links after named entries. The tab list goes to
 * the favorite service, and the retail menu sections are appended last; with no shop, only the
 * retail sections are added.
 */
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Standard;
using System;
using System.Collections.Immutable;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Barcode;
using ALVITIA.Expressions;
using Xamarin.Forms;
using MenuItem = ALVITIA.Forms.MenuItem;

namespace ALVITIA.Retail
{
	/// <summary>
	/// Sealed with a private constructor, so GetAsync is the only way to obtain an instance.
	/// </summary>
	public sealed class MenuDefinition_Shop : MenuDefinition
	{
		/// <summary>
		/// Chosen in _initializeAsync from the shop's server project name; it decides whether the
		/// CE ticket and inquiry entries appear in the menu and tab lists.
		/// </summary>
		public enum ServerKind
		{
			VALTERIA,
			TALLEREL,
		}

		// NOTE: Global single instance cache. Note that this cannot use the ReferenceCache since the
		// WindowContext does not define the Hash() and EqualsTo() methods, thus not helping the cache
		// to find identical matches.
		static readonly AtomicCacheReference<(long id, RowIdentifier shop_id), MenuDefinition_Shop> _cache = AtomicCacheReference.Create<(long, RowIdentifier), MenuDefinition_Shop>();

		/// <summary>
		/// May be null, in which case no shop entries are built. Every page factory lambda captures
		/// it, so each page opens for this shop.
		/// </summary>
		private readonly ShopModel _shop;

		/// <summary>
		/// InitializeAsync is awaited on every call, whether the instance came from the cache or
		/// was just created by the factory lambda.
		/// </summary>
		public static async Task<MenuDefinition_Shop> GetAsync(IWindowContext _window_context, ShopModel shop)
		{
			// With a null shop the key becomes (window id, RowIdentifier.Zero), so all shopless
			// requests from the same window share one instance.
			var ret = _cache.Get(_window_context.Wrapper, (                              _window_context.GetId(),                  shop?.id ?? RowIdentifier.Zero),
				() => new MenuDefinition_Shop(_window_context, shop));
			await ret.InitializeAsync();
			return ret;
		}

		/// <summary>
		/// Only stores the shop; no menu content exists until initialization runs.
		/// </summary>
		private MenuDefinition_Shop(IWindowContext _window_context, ShopModel shop)
			: base(_window_context)
		{
			_shop = shop;
		}

		/// <summary>
		/// The order of steps matters. Built-in entries come first so hook links can name them in
		/// insert_after_name. Favorites are registered after the hooks so hook tabs are included.
		/// Retail sections are appended last so they follow the shop section.
		/// </summary>
		protected override async Task _initializeAsync()
		{
			if (_shop != null)
			{
				// Only the project name "tallerel" counts as TALLEREL; any other server is treated
				// as VALTERIA.
				ServerKind app_server_kind = _shop.GetServer().ProjectName == "tallerel" ? ServerKind.TALLEREL : ServerKind.VALTERIA;
				var section_shop = new SideMenuSection
				{
					Title = "#shop"
				};
				_menu_sections.Add(section_shop);
				// Each MenuItem gets an id, a title, the page type, a factory lambda and an icon.
				// The page object is created only when the lambda is invoked, not while the menu
				// is built.
				section_shop.MenuItems.Add(new MenuItem(_window_context, "shop", "#shop", typeof(ShopPage), 
					() => new ShopPage(_window_context, _shop), AssetsSyvonex.FONT_ICON_STORE_MALL_DIRECTORY_BLACK));
				section_shop.MenuItems.Add(new MenuItem(_window_context, "shop_photos", "#shop photos", typeof(ShopPhotoPage), 
					() => new ShopPhotoPage(_window_context, _shop), AssetsSyvonex.FONT_ICON_CAMERA_ALT_BLACK));
				section_shop.MenuItems.Add(new MenuItem(_window_context, "shop_file", "#shop_files", typeof(ShopFileListPage), 
					() => new ShopFileListPage(_window_context, _shop), AssetsSyvonex.FONT_ICON_ATTACH_FILE_BLACK));
				section_shop.MenuItems.Add(new MenuItem(_window_context, "shop_event", "#shop_events", typeof(ShopEventListPage), 
					() => new ShopEventListPage(_window_context, _shop), AssetsSyvonex.FONT_ICON_EVENT_BLACK));
				section_shop.MenuItems.Add(new MenuItem(_window_context, "todo", "#todo page shop", typeof(TodoShopListPage),
					() => new TodoUpdatePage(_window_context, (todo_cache, u) => new TodoShopListPage(_window_context, _shop, todo_cache, u)), AssetsSyvonex.FONT_ICON_EVENT_AVAILABLE_BLACK));
				section_shop.MenuItems.Add(new MenuItem(_window_context, "shop_contact", "#shop_contacts", typeof(ShopContactListPage), 
					() => new ShopContactListPage(_window_context, _shop), AssetsSyvonex.FONT_ICON_PERSON_BLACK));
				section_shop.MenuItems.Add(new MenuItem(_window_context, "shop_department", "#shop_departments short", typeof(ShopDepartmentListPage), 
					() => new ShopDepartmentListPage(_window_context, _shop), AssetsSyvonex.FONT_ICON_LOCATION_CITY_BLACK));

				section_shop.MenuItems.Add(new MenuItem(_window_context, "competitor", "#competitors", typeof(CompetitorListPage), 
					() => new CompetitorListPage(_window_context, _shop), AssetsSyvonex.FONT_ICON_TRENDING_UP_BLACK));
				section_shop.MenuItems.Add(new MenuItem(_window_context, "competitor_shelfshare", "#competitor shelfshares", typeof(CompetitorShelfsharePage), 
					() => new CompetitorShelfsharePage(_window_context, _shop), AssetsSyvonex.FONT_ICON_VIEW_QUILT_BLACK));

				section_shop.MenuItems.Add(new MenuItem(_window_context, "postool", "#postools", typeof(PostoolListPage), 
					() => new PostoolListPage(_window_context, _shop), AssetsSyvonex.FONT_ICON_DEVICES_OTHER_BLACK));
				section_shop.MenuItems.Add(new MenuItem(_window_context, "postool_sis", "#postools sises", typeof(PostoolSisListPage), 
					() => new PostoolSisListPage(_window_context, _shop), AssetsSyvonex.FONT_ICON_DEVICES_OTHER_BLACK));
				section_shop.MenuItems.Add(new MenuItem(_window_context, "product", "#products", typeof(ProductListPage), 
					() => new ProductListPage(_window_context, _shop), AssetsSyvonex.FONT_ICON_DEVICE_TABLET_BLACK));
				section_shop.MenuItems.Add(new MenuItem(_window_context, "material", "#materials", typeof(MaterialListPage), 
					() => new MaterialListPage(_window_context, _shop), AssetsSyvonex.FONT_ICON_PAGES_BLACK));
				section_shop.MenuItems.Add(new MenuItem(_window_context, "rmd_space", "#rmd_spaces", typeof(RmdTypeSpaceTypeListPage), 
					() => new RmdTypeSpaceTypeListPage(_window_context, _shop), AssetsSyvonex.FONT_ICON_ASPECT_RATIO_BLACK));

				// On TALLEREL servers the CE ticket and inquiry pages are left out; the ticket
				// issue and request issue pages appear for both kinds.
				if (app_server_kind != ServerKind.TALLEREL)
				{
					section_shop.MenuItems.Add(new MenuItem(_window_context, "tickets_ce", "#tickets", typeof(TicketCeListPage),
						() => new TicketCeListPage(_window_context, _shop), AssetsSyvonex.FONT_ICON_LOCAL_OFFER_BLACK));
					section_shop.MenuItems.Add(new MenuItem(_window_context, "inquiry", "#inquiries", typeof(InquiryListPage),
						() => new InquiryListPage(_window_context, _shop), AssetsSyvonex.FONT_ICON_RECEIPT_BLACK));
				}
				section_shop.MenuItems.Add(new MenuItem(_window_context, "ticket_issue", "#ticket_issues", typeof(TicketIssueListPage),
					() => new TicketIssueListPage(_window_context, _shop), AssetsSyvonex.FONT_ICON_LOCAL_OFFER_BLACK));
				section_shop.MenuItems.Add(new MenuItem(_window_context, "request_issue", "#request_issues", typeof(RequestIssueListPage),
					() => new RequestIssueListPage(_window_context, _shop), AssetsSyvonex.FONT_ICON_CONTENT_PASTE_BLACK));
				section_shop.MenuItems.Add(new MenuItem(_window_context, "fms", "#fms", typeof(FmsTypeSurveySelectPage), 
					() => new FmsTypeSurveySelectPage(_window_context, _shop), AssetsSyvonex.FONT_ICON_ASSIGNMENT_BLACK));
				section_shop.MenuItems.Add(new MenuItem(_window_context, "rollout", "#rollouts", typeof(OperationListPage),
					() => new OperationListPage(_window_context, _shop), AssetsSyvonex.FONT_ICON_BUILD_BLACK));
				section_shop.MenuItems.Add(new MenuItem(_window_context, "visit", "#visits", typeof(VisitListPage),
					() => new VisitListPage(_window_context, _shop), AssetsSyvonex.FONT_ICON_DIRECTIONS_WALK_BLACK));

				// Tab items.
				_tab_items.Add(new MenuItem(_window_context, "search", (StandardSettingsExtensions.GetLanguage(_wrapper) == "DE") ? "Suche" : "Search", typeof(HomePage), 
					() => new HomePage(_window_context),
					AssetsSyvonex.FONT_ICON_SEARCH_WHITE));

				// The tab entries reuse the menu ids with white instead of black icons, so hook
				// links can target the same names in both lists. Before this entry, a search tab
				// opening HomePage is added; its title is German when the language setting is "DE"
				// and English otherwise.
				_tab_items.Add(new MenuItem(_window_context, "shop", "#shop", typeof(ShopPage), 
					() => new ShopPage(_window_context, _shop), AssetsSyvonex.FONT_ICON_STORE_MALL_DIRECTORY_WHITE));
				// Some tabs pass favorite_mode Mandatory (photos, products, materials, rmd
				// spaces); the others leave it to the MenuItem default.
				_tab_items.Add(new MenuItem(_window_context, "shop_photos", "#shop photos", typeof(ShopPhotoPage), 
					() => new ShopPhotoPage(_window_context, _shop), AssetsSyvonex.FONT_ICON_CAMERA_ALT_WHITE, favorite_mode: MenuFavoriteMode.Mandatory));
				_tab_items.Add(new MenuItem(_window_context, "shop_file", "#shop_files", typeof(ShopFileListPage), 
					() => new ShopFileListPage(_window_context, _shop), AssetsSyvonex.FONT_ICON_ATTACH_FILE_WHITE));
				_tab_items.Add(new MenuItem(_window_context, "shop_event", "#shop_events", typeof(ShopEventListPage), 
					() => new ShopEventListPage(_window_context, _shop), AssetsSyvonex.FONT_ICON_EVENT_WHITE));
				_tab_items.Add(new MenuItem(_window_context, "todo", "#todo page shop", typeof(TodoShopListPage),
					() => new TodoUpdatePage(_window_context, (todo_cache, u) => new TodoShopListPage(_window_context, _shop, todo_cache, u)), AssetsSyvonex.FONT_ICON_EVENT_AVAILABLE_WHITE));
				_tab_items.Add(new MenuItem(_window_context, "shop_contact", "#shop_contacts", typeof(ShopContactListPage), 
					() => new ShopContactListPage(_window_context, _shop), AssetsSyvonex.FONT_ICON_PERSON_WHITE));
				_tab_items.Add(new MenuItem(_window_context, "shop_department", "#shop_departments short", typeof(ShopDepartmentListPage), 
					() => new ShopDepartmentListPage(_window_context, _shop), AssetsSyvonex.FONT_ICON_LOCATION_CITY_WHITE));

				_tab_items.Add(new MenuItem(_window_context, "competitor", "#competitors", typeof(CompetitorListPage), 
					() => new CompetitorListPage(_window_context, _shop), AssetsSyvonex.FONT_ICON_TRENDING_UP_WHITE));
				_tab_items.Add(new MenuItem(_window_context, "competitor_shelfshare", "#competitor shelfshares", typeof(CompetitorShelfsharePage), 
					() => new CompetitorShelfsharePage(_window_context, _shop), AssetsSyvonex.FONT_ICON_VIEW_QUILT_WHITE));

				_tab_items.Add(new MenuItem(_window_context, "postool", "#postools", typeof(PostoolListPage), 
					() => new PostoolListPage(_window_context, _shop), AssetsSyvonex.FONT_ICON_DEVICES_OTHER_WHITE));
				_tab_items.Add(new MenuItem(_window_context, "postool_sis", "#postools sises", typeof(PostoolSisListPage), 
					() => new PostoolSisListPage(_window_context, _shop), AssetsSyvonex.FONT_ICON_DEVICES_OTHER_WHITE));
				_tab_items.Add(new MenuItem(_window_context, "product", "#products", typeof(ProductListPage), 
					() => new ProductListPage(_window_context, _shop), AssetsSyvonex.FONT_ICON_DEVICE_TABLET_WHITE, favorite_mode: MenuFavoriteMode.Mandatory));
				_tab_items.Add(new MenuItem(_window_context, "material", "#materials", typeof(MaterialListPage), 
					() => new MaterialListPage(_window_context, _shop), AssetsSyvonex.FONT_ICON_PAGES_WHITE, favorite_mode: MenuFavoriteMode.Mandatory));
				_tab_items.Add(new MenuItem(_window_context, "rmd_space", "#rmd_spaces", typeof(RmdTypeSpaceTypeListPage), 
					() => new RmdTypeSpaceTypeListPage(_window_context, _shop), AssetsSyvonex.FONT_ICON_ASPECT_RATIO_WHITE, favorite_mode: MenuFavoriteMode.Mandatory));

				_tab_items.Add(new MenuItem(_window_context, "fms", "#fms", typeof(FmsTypeSurveySelectPage), 
					() => new FmsTypeSurveySelectPage(_window_context, _shop), AssetsSyvonex.FONT_ICON_ASSIGNMENT_WHITE));

				// Tickets and inquiries are split into two checks so that the ticket issue tab
				// sits between them on VALTERIA servers; keep that order when editing.
				if (app_server_kind != ServerKind.TALLEREL)
				{
					_tab_items.Add(new MenuItem(_window_context, "ticket_ce", "#tickets", typeof(TicketCeListPage), 
						() => new TicketCeListPage(_window_context, _shop), AssetsSyvonex.FONT_ICON_LOCAL_OFFER_WHITE));
				}
				_tab_items.Add(new MenuItem(_window_context, "ticket_issue", "#ticket_issue", typeof(TicketIssueListPage), 
					() => new TicketIssueListPage(_window_context, _shop), AssetsSyvonex.FONT_ICON_LOCAL_OFFER_WHITE));
				if (app_server_kind != ServerKind.TALLEREL)
				{
					// The favorite mode depends on the short app name. For example, a name
					// containing "seg" gives Optional, and any other name gives Mandatory.
					_tab_items.Add(new MenuItem(_window_context, "inquiry", "#inquiries", typeof(InquiryListPage), 
						() => new InquiryListPage(_window_context, _shop), AssetsSyvonex.FONT_ICON_RECEIPT_WHITE, favorite_mode: Platform.ApplicationDetails.AppNameShort.Contains("seg") ? MenuFavoriteMode.Optional : MenuFavoriteMode.Mandatory));
				}
				_tab_items.Add(new MenuItem(_window_context, "request_issue", "#request_issues", typeof(RequestIssueListPage),
					() => new RequestIssueListPage(_window_context, _shop), AssetsSyvonex.FONT_ICON_CONTENT_PASTE_WHITE, favorite_mode: Platform.ApplicationDetails.AppNameShort.Contains("seg") ? MenuFavoriteMode.Optional : MenuFavoriteMode.Optional));
				_tab_items.Add(new MenuItem(_window_context, "rollout", "#rollouts", typeof(OperationListPage),
					() => new OperationListPage(_window_context, _shop), AssetsSyvonex.FONT_ICON_BUILD_WHITE));
				// This is the reverse of the inquiry tab: a short app name containing "seg" makes
				// the visits tab Mandatory, and any other name makes it Optional.
				_tab_items.Add(new MenuItem(_window_context, "visit", "#visits", typeof(VisitListPage),
					() => new VisitListPage(_window_context, _shop), AssetsSyvonex.FONT_ICON_DIRECTIONS_WALK_WHITE, favorite_mode: Platform.ApplicationDetails.AppNameShort.Contains("seg") ? MenuFavoriteMode.Mandatory : MenuFavoriteMode.Optional));

				// additional links
				var element_name = "menu_shop";
				var event_name = "add_links";
				// The filters are passed as name and predicate pairs that match event_name
				// "add_links" and element_name "menu_shop". When TryGetHooks returns false, no
				// extra links are added.
				if (_wrapper.Get<ExpressionHookService>().TryGetHooks(out var add_links_hooks, 
						("event_name", v => v == event_name),
						("element_name", v => v == element_name)))
				{
					foreach (var add_links_hook in add_links_hooks)
					{
						// The try is per hook. If one hook throws, the exception is passed to
						// Log.Fatal and the loop moves on to the next hook. Links a hook inserted
						// before failing stay in the lists.
						try
						{
							// The ContextFunc sets element_name, event_name and the shop model as
							// variables for the hook expression. The Caller describes where the
							// hook was triggered from.
							var res = await add_links_hook.ExecuteAsync(_wrapper, new ExpressionHookParameters
							{
								ServerId = ServerIdentifier.None,
								ContextFunc = c =>
								{
									c.SetVariable("element_name", element_name);
									c.SetVariable("event_name", event_name);
									c.SetVariable("shop", _shop);
								},
								Caller = () => new ExpressionSource
								{
									WindowContext = _window_context,
									HookElementName = element_name,
									HookEventName = event_name
								},
							});
							// The outer keys of the result are discarded. Each value that is an
							// ExpressionDictionary describes one link, and values of any other
							// type are skipped.
							foreach (var dict in res.Result.ToDictionary().Select(t => t.value).OfType<ExpressionDictionary>())
							{
								// Returns the stored value, or shows a message box for the missing
								// key and returns the default. A link dictionary lacking all ten
								// keys read below therefore opens ten message boxes. The ref
								// parameter is never reassigned.
								object _getLinkValue(string key, object default_value, ref ExpressionDictionary additional_link)
								{
									if (additional_link.TryGetValue(key, out object ret))
									{
										return ret;
									}
									_reportMissingDictionaryKey(key, additional_link);
									return default_value;
								}

								var additional_link = dict;
								{
									// Both flags default to 1, which ToBool turns into true, so a
									// link goes into the menu and the tabs unless the dictionary
									// says otherwise.
									var insert_in_menu = _getLinkValue("is_menu_item", 1, ref additional_link).ToBool();
									var insert_in_tab = _getLinkValue("is_tab_item", 1, ref additional_link).ToBool();
									var icon_name = (ExpressionHelper.ToString(_getLinkValue("icon_name", "", ref additional_link)) ?? string.Empty);
									// Both values are cast with "as", so a value of the wrong type
									// becomes null. The factory is later called with a null
									// argument, and its result is cast to BasePageControl, so a
									// result of any other type yields null.
									var page_type = _getLinkValue("page_type", null, ref additional_link) as Type;
									var page_factory = _getLinkValue("page_factory", null, ref additional_link) as Func<object, object>;
									var is_tab_default_visible = _getLinkValue("is_tab_default_visible", 1, ref additional_link).ToBool();
									var title = (ExpressionHelper.ToString(_getLinkValue("title", "title", ref additional_link)) ?? string.Empty);
									var name = (ExpressionHelper.ToString(_getLinkValue("name", "name", ref additional_link)) ?? string.Empty);
									// The default is the Name of page_type, or null when page_type
									// is null. The "?? string.Empty" turns any null result into an
									// empty string before the PageType is built.
									var issue_type = (ExpressionHelper.ToString(_getLinkValue("page_type_for_acls", page_type?.Name, ref additional_link)) ?? string.Empty);
									// The default "x" matches an item only if one has the id "x".
									// Otherwise the lookup below finds nothing and the link is
									// placed first.
									var insert_after_name = (ExpressionHelper.ToString(_getLinkValue("insert_after_name", "x", ref additional_link)) ?? string.Empty);
									if (insert_in_menu)
									{
										// FindIndex compares ids without regard to case and
										// returns -1 when nothing matches. Example: a match at
										// index 3 gives idx 4, so the link sits directly after
										// that item. No match gives 0, which puts the link at the
										// front of the section.
										var idx = 1 + section_shop.MenuItems.FindIndex(item => item.Id.EqualsWithIgnoreCase(insert_after_name));
										section_shop.MenuItems.Insert(idx, new MenuItem(_window_context, name, title,
											page_type, () => page_factory(null) as BasePageControl,
											new GoogleFontIcon(icon_name, Color.Black), new PageType(issue_type)));
									}
									if (insert_in_tab)
									{
										// Links inserted by earlier hooks or dictionaries are
										// already in _tab_items, so a later link can name one of
										// them. With no match, idx is 0 and the link lands before
										// the search tab.
										var idx = 1 + _tab_items.FindIndex(item => item.Id.EqualsWithIgnoreCase(insert_after_name));
										_tab_items.Insert(idx, new MenuItem(_window_context, name, title,
											page_type, () => page_factory(null) as BasePageControl,
											new GoogleFontIcon(icon_name, Color.White), new PageType(issue_type),
											favorite_mode: is_tab_default_visible ? MenuFavoriteMode.Optional : MenuFavoriteMode.Optional));
									}
								}
							}
						}
						catch (Exception ex)
						{
							Log.Fatal(ex);
						}
					}
				}
				// Called after all hook inserts, so the favorite service receives the complete tab
				// list, including hook links.
				_wrapper.Get<IMenuFavoriteService>().Add(_tab_items);
			}

			// Runs whether or not a shop is set. With a shop, the retail sections follow the shop
			// section; without one, they are the only sections.
			_menu_sections.AddRange((await MenuDefinition_Retail.GetAsync(_window_context)).GetMenuSections());
		}

		/// <summary>
		/// Called once for each absent key read by _getLinkValue. It shows the key together with
		/// the debug form of the whole link dictionary.
		/// </summary>
		private void _reportMissingDictionaryKey(string key, ExpressionDictionary dict)
		{
			Dialogs.OpenMessageBox(_window_context, "Missing dictionary key: " + key + " in " + ExpressionHelper.FormatForDebugOutput(dict));
		}

		// Per unit menu identifier.
		public object Identifier => ("MenuDefinition_Shop", _shop != null ? _shop.shop_ext_id1 : string.Empty);

		/// <summary>
		/// Both return true whatever the shop is.
		/// </summary>
		public override bool ShouldShowSearchbar() => true;
		public override bool ShouldShowIconTime() => true;
	}
}
