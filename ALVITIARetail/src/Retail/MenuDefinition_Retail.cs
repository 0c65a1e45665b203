/*
 * Builds the side menu and the tab bar for one window of the retail app. GetAsync returns a cached
 * instance per window id and awaits its initialization. _initializeAsync fills _menu_sections with
 * four sections and then appends the help menu's sections. It then fills _tab_items and hands them
 * to the favorites service. Each item either builds a page through a factory delegate or runs a
 * Command.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using ALVITIA.Standard;
using ALVITIA.Forms;
using ALVITIA.Framework;
using Xamarin.Forms;

using MenuItem = ALVITIA.Forms.MenuItem;

namespace ALVITIA.Retail
{
	public sealed class MenuDefinition_Retail : MenuDefinition
	{

		/// <summary>
		/// The cache is keyed by the wrapper and the window context's id, and the delegate supplies
		/// a new instance for that id. InitializeAsync is awaited on every call, whether the
		/// instance is cached or new.
		/// </summary>
		public static async Task<MenuDefinition_Retail> GetAsync(IWindowContext _window_context)
		{

			MenuDefinition_Retail ret = _cache.Get(_window_context.Wrapper, _window_context.GetId(), delegate ()
			{
				return new MenuDefinition_Retail(_window_context);
			});

			await ret.InitializeAsync();
			return ret;
		}

		/// <summary>
		/// Private, so instances are only made through the cache in GetAsync.
		/// </summary>
		private MenuDefinition_Retail(IWindowContext _window_context) : base(_window_context)
		{
		}

		protected override async Task _initializeAsync()
		{

			///
			/// SideMenuSection 1 : time tracking
			/// 
			SideMenuSection section_1 = new SideMenuSection
			{
				Title = "#time tracking"
			};
			// Sections show in the order they are added: time tracking, app, settings, tests, then
			// the help sections.
			_menu_sections.Add(section_1);

			section_1.MenuItems.Add(new MenuItem(
				_window_context,
				"time_sheet",
				"#time tracking",
				typeof(TimeSheetPage),
				delegate
				{
					return new TimeSheetPage(_window_context);
				},
				AssetsSyvonex.FONT_ICON_TIME_BLACK,
				default(PageType),
				default(MenuFavoriteMode),
				delegate
				{
					// The last delegate reads TimeIsIconVisible each time it is called, not once
					// while the menu is built.
					return _wrapper.Settings().Get(FrameworkSettings.TimeIsIconVisible);
				}
			));

			section_1.MenuItems.Add(new MenuItem(
				_window_context,
				"time_journal",
				"Journal",
				typeof(TimeJournalPage),
				delegate
				{
					return new TimeJournalPage(_window_context);
				},
				AssetsSyvonex.FONT_ICON_LIST_BLACK,
				default(PageType),
				default(MenuFavoriteMode),
				delegate
				{
					return _wrapper.Settings().Get(FrameworkSettings.TimeIsIconVisible);
				}
			));

			// string.Contains is ordinal and case-sensitive, so an AppNameShort of "segshop" adds
			// the report item but "SEGshop" does not.
			if (Platform.ApplicationDetails.AppNameShort.Contains("seg"))
			{

				section_1.MenuItems.Add(new MenuItem(
					_window_context,
					"focus_report",
					"Einsatzberichte",
					typeof(FocusReportPage),
					delegate
					{
						return new FocusReportPage(_window_context);
					},
					AssetsSyvonex.FONT_ICON_ASSIGNMENT_BLACK
				));
			}

			///
			/// SideMenuSection 2 : app
			/// 
			SideMenuSection section_2 = new SideMenuSection
			{
				Title = Platform.ApplicationDetails.AppTitleShort
			};
			// This section's title is the app's short title rather than a "#" key.
			_menu_sections.Add(section_2);

			section_2.MenuItems.Add(new MenuItem(
				_window_context,
				"fms_incomplete",
				"#incomplete surveys",
				typeof(FmsListIncompleteSurveysPage),
				delegate
				{
					return new FmsListIncompleteSurveysPage(_window_context);
				},
				AssetsSyvonex.FONT_ICON_ASSIGNMENT_BLACK
			));

			section_2.MenuItems.Add(new MenuItem(
				_window_context,
				"todo",
				"#todo page",
				typeof(TodoListPage),
				delegate
				{
					return new TodoUpdatePage(_window_context, delegate (TodoCache todo_cache, IUser u)
					{
						return new TodoListPage(_window_context, todo_cache, u);
					});
				},
				AssetsSyvonex.FONT_ICON_EVENT_AVAILABLE_BLACK
			));

			// Users with the "APPLE" role get neither entry in the side menu. The tab bar still
			// adds "shops nearby" for every user.
			if (!_wrapper.AuthenticationDetails.CurrentUser.HasRole("APPLE"))
			{

				section_2.MenuItems.Add(new MenuItem(
					_window_context,
					"tourplanner",
					"#tourplanner",
					typeof(TourplannerPage),
					delegate
					{
						return new TourplannerPage(_window_context);
					},
					AssetsSyvonex.FONT_ICON_LOCAL_SHIPPING_BLACK
				));

				// Command items run an action instead of returning a page. The type after the icon
				// names the page that the search leads to.
				section_2.MenuItems.Add(new MenuItem(
					_window_context,
					"shop_geo_search",
					"#shops nearby",
					new Command(delegate ()
					{
						ShopSearchResultPage.SearchNearbyShopsThreaded(_window_context);
					}),
					AssetsSyvonex.FONT_ICON_GPS_BLACK,
					typeof(ShopSearchResultPage)
				));
			}

			///
			/// SideMenuSection 3 : Settings
			/// 
			SideMenuSection section_3 = new SideMenuSection
			{
				Title = "#settings"
			};
			_menu_sections.Add(section_3);

			section_3.MenuItems.Add(new MenuItem(
				_window_context,
				"sync",
				"#synchronization",
				typeof(SyncPage),
				delegate
				{
					// The sync page comes from SyncPage.Get rather than a new instance, unlike the
					// other pages here.
					return SyncPage.Get(_window_context);
				},
				AssetsSyvonex.FONT_ICON_SYNC_BLACK));

			section_3.MenuItems.Add(new MenuItem(
				_window_context,
				"settings",
				"#settings",
				typeof(SettingsPage),
				delegate
				{
					return new SettingsPage(_window_context);
				},
				AssetsSyvonex.FONT_ICON_SETTINGS_BLACK));

			section_3.MenuItems.Add(new MenuItem(
				_window_context,
				"user_address",
				"#user_addresses in menu",
				typeof(UserAddressListPage),
				delegate
				{
					return new UserAddressListPage(_window_context);
				},
				AssetsSyvonex.FONT_ICON_HOME_BLACK));

			section_3.MenuItems.Add(new MenuItem(
				_window_context,
				"change_user",
				"#change user",
				typeof(UserListPage),
				delegate
				{
					return new UserListPage(_window_context);
				},
				AssetsSyvonex.FONT_ICON_PERSON_BLACK));

			section_3.MenuItems.Add(new MenuItem(
				_window_context,
				"change_password",
				"#change password",
				typeof(UserChangePasswordPage),
				delegate
				{
					// The user and password are read when the item is opened, not when the menu is
					// built.
					IUser user = _wrapper.AuthenticationDetails.DeviceUser;
					string old_password = _wrapper.AuthenticationDetails.CurrentPassword;

					if (!string.IsNullOrEmpty(user.user_guid))
					{

						return new UserChangePasswordPage(_window_context, user, old_password, "", null);
					}

					// A device user whose user_guid is null or empty gets null instead of a
					// password page.
					return null;
				},
				AssetsSyvonex.FONT_ICON_VPN_KEY_BLACK
			));

			section_3.MenuItems.Add(new MenuItem(
				_window_context,
				"logout",
				"#logout",
				new Command(delegate ()
				{
					LogoutHelper.Logout(_window_context);
				}),
				AssetsSyvonex.FONT_ICON_LOGOUT_BLACK
			));

			section_3.MenuItems.Add(new MenuItem(
				_window_context,
				"reauthenticate",
				"#re-authenticate",
				new Command(delegate ()
				{
					// Re-authentication runs only after the user confirms. Choosing "#no" closes
					// the dialog and does nothing.
					ConfirmDialogParameters parameters = new ConfirmDialogParameters(_window_context)
					{
						Title = "#re-authenticate".Translate(),
						Message = "#do you really want to re-authenticate?".Translate(),
						ButtonConfirm = "#yes",
						ButtonCancel = "#no",
						HandleResult = delegate (bool confirmed)
						{
							if (confirmed)
							{
								LogoutHelper.Reauthenticate(_window_context);

							}
						}
					};

					Dialogs.OpenConfirmDialog(parameters);
				}),
				AssetsSyvonex.FONT_ICON_HEALING_BLACK
			));

			section_3.MenuItems.Add(new MenuItem(
				_window_context,
				"exit_app",
				"#exit app",
				new Command(delegate ()
				{
					Platform.Exit();
				}),
				AssetsSyvonex.FONT_ICON_POWER_BLACK
			));

			section_3.MenuItems.Add(new MenuItem(
				_window_context,
				"benchmarks",
				"#benchmarks",
				typeof(BenchmarkPage),
				delegate
				{
					return new BenchmarkPage(_window_context);
				},
				AssetsSyvonex.FONT_ICON_POOL_BLACK));


			///
			/// SideMenuSection 4 : tests
			/// 
			SideMenuSection section_4 = new SideMenuSection
			{
				Title = "#tests"
			};
			_menu_sections.Add(section_4);

			section_4.MenuItems.Add(new MenuItem(
				_window_context,
				"tests_overview",
				"#tests",
				typeof(TestsOverviewPage),
				delegate
				{
					// The factory returns the gate page from GateWithPage. The tests page is only
					// navigated to inside the callback given to the gate.
					return OneTimePasswordHelper.GateWithPage(_window_context, true, delegate
					{
						_window_context.GetNavigation().NavigateTo(new TestsOverviewPage(_window_context));
					});
				},
				AssetsSyvonex.FONT_ICON_POOL_BLACK
			));

			section_4.MenuItems.Add(new MenuItem(
				_window_context,
				"expression_playground",
				"#expression playground",
				typeof(ExpressionPlaygroundOverlay),
				delegate
				{
					return OneTimePasswordHelper.GateWithPage(_window_context, true, delegate
					{
						// Tasks.Forget drops the ShowAsync task, so the callback returns without
						// waiting for the overlay.
						Tasks.Forget(ExpressionPlaygroundOverlay.Get(_window_context).ShowAsync());
					});
				},
				AssetsSyvonex.FONT_ICON_POOL_BLACK));

			// Awaiting the help definition places its sections after the tests section. They are
			// ready before the tab items are built.
			_menu_sections.AddRange(
				(await MenuDefinition_Help.GetAsync(_window_context)).GetMenuSections()
			);


			///
			/// Favorites / TabBar
			///

			_tab_items.Add(new MenuItem(
				_window_context,
				"search",
				StandardSettingsExtensions.GetLanguage(_wrapper) == "DE" ? "Suche" : "Search",
				typeof(HomePage),
				delegate
				{
					// The "search" tab's label is fixed when the item is built. A GetLanguage
					// value of "DE" gives "Suche", and any other value, lowercase "de" included,
					// gives "Search", unlike the "#" labels.
					return new HomePage(_window_context);
				},
				AssetsSyvonex.FONT_ICON_SEARCH_WHITE
			));

			_tab_items.Add(new MenuItem(
				_window_context,
				"todo",
				"#todo page",
				typeof(TodoListPage),
				delegate
				{
					return new TodoUpdatePage(_window_context, delegate (TodoCache todo_cache, IUser u)
					{
						return new TodoListPage(_window_context, todo_cache, u);
					});
				},
				AssetsSyvonex.FONT_ICON_EVENT_AVAILABLE_WHITE
			));

			_tab_items.Add(new MenuItem(
				_window_context,
				"fms_incomplete",
				"#fms",
				typeof(FmsListIncompleteSurveysPage),
				delegate
				{
					return new FmsListIncompleteSurveysPage(_window_context);
				},
				AssetsSyvonex.FONT_ICON_ASSIGNMENT_WHITE
			));



			_tab_items.Add(new MenuItem(
				_window_context,
				"shop_geo_search",
				"#shops nearby",
				new Command(delegate ()
				{
					ShopSearchResultPage.SearchNearbyShopsThreaded(_window_context);
				}),
				AssetsSyvonex.FONT_ICON_GPS_WHITE,
				typeof(ShopSearchResultPage)
			));

			_tab_items.Add(new MenuItem(
				_window_context,
				"time_sheet",
				"#time tracking",
				typeof(TimeSheetPage),
				delegate
				{
					return new TimeSheetPage(_window_context);
				},
				AssetsSyvonex.FONT_ICON_TIME_WHITE,
				default(PageType),
				default(MenuFavoriteMode),
				delegate
				{
					return _wrapper.Settings().Get(FrameworkSettings.TimeIsIconVisible);
				}
			));

			// All five tab items are registered with the favorites service only after the list is
			// complete.
			_wrapper.Get<IMenuFavoriteService>().Add(_tab_items);
		}

		/// <summary>
		/// A constant name, not tied to the window; every instance returns the same string.
		/// </summary>
		public object Identifier { get { return "MenuDefinition_Retail"; } }

		/// <summary>
		/// Every retail window shows the search bar.
		/// </summary>
		public override bool ShouldShowSearchbar()
		{
			return true;
		}

		/// <summary>
		/// Always true here; the time items' own visibility delegates still read TimeIsIconVisible.
		/// </summary>
		public override bool ShouldShowIconTime()
		{
			return true;
		}

		/// <summary>
		/// Shared by every window; entries are keyed by the Int64 from GetId and created with
		/// ReferenceFlags.None.
		/// </summary>
		private static readonly AtomicCacheReference<Int64, MenuDefinition_Retail> _cache = AtomicCacheReference.Create<Int64, MenuDefinition_Retail>(ReferenceFlags.None);
	}
}
