/*
 * Builds the retail start screen: a search bar above a vertically scrolling table that holds two
 * sync-status cells, a grid of square shortcut tiles chosen by the current user's roles, and, for
 * CMS users, buttons loaded from the CMS service on a worker thread. Typed searches, tile taps and
 * barcode scans all go through shortcut lookups in ShopSearchHelper. A typed search that matches
 * no shortcut opens ShopSearchResultPage after storing its terms in the static SearchTerms and
 * SearchBarText fields. Every instance shares those two statics; they are written into serialized
 * state, read back by the state-taking constructor, and copied into the search bar by
 * WhenAppearing.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Barcode;
using ALVITIA.Framework;
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Standard;
using ALVITIA.DatabaseSchema;
using ALVITIA.DatabaseQueries;
using ALVITIA.Forms.Properties;
using Xamarin.Forms;
using ALVITIA.Logging;
using ALVITIA.MoreLinq;

namespace ALVITIA.Retail
{
	[DefaultPagePermissions("appuser")]
	public class HomePage: PageControl, IBarcodeEventHandler
	{
		/// <summary>
		/// Static, so the last search outlives the page instance; WhenAppearing puts it back in the
		/// search bar and _updateSerializableState persists it.
		/// </summary>
		internal static string SearchBarText = string.Empty;
		/// <summary>
		/// Term of the last search that went to the result page; for the recent-shops tile it is
		/// "recent" while SearchBarText stays empty.
		/// </summary>
		internal static string SearchTerms = string.Empty;

		/// <summary>
		/// Scrolling content: the status cells, the tile grid and the CMS entries are appended to
		/// it in that order during initialization.
		/// </summary>
		private readonly ResponsiveTable _layout;
		/// <summary>
		/// Root layout; child order matters, because HomePageLayout treats child 0 as the search
		/// bar and child 1 as the scroll area.
		/// </summary>
		private readonly HomePageLayout _layout_root;
		private readonly SearchBarControl _searchbar;
		private readonly ScrollView _scrollview;
		/// <summary>
		/// Filled by _addTile; cells are at least 150 units on a side.
		/// </summary>
		private readonly SquareGridLayout _square_grid;

		private SyncStateControl1 _syncstatus1;
		private SyncStateControl2 _syncstatus2;

		/// <summary>
		/// Set through _addTile's out parameter; stays null when the role check skips the tile.
		/// </summary>
		private SquareButton _entry_shops_nearby;
		private SquareButton _entry_shops_recent;
		private SquareButton _entry_incomplete_surveys;
		private SquareButton _entry_todo;
		private SquareButton _entry_nfc;
		private SquareButton _entry_barcode;

		/// <summary>
		/// Runs after the other constructor, so the stored values overwrite the shared statics
		/// before the page appears; both keys are cast straight to string.
		/// </summary>
		public HomePage(IWindowContext window_context, SerializedState state): this(window_context)
		{
			SearchBarText = (string)state.GetValue((SettingsKey)"SearchBarText");
			SearchTerms = (string)state.GetValue((SettingsKey)"SearchTerms");
		}

		/// <summary>
		/// Builds only the fixed widget tree; tiles and status cells depend on roles and services
		/// and are added later in WhenInitializingAsync.
		/// </summary>
		public HomePage(IWindowContext window_context): base(window_context, "#search")
		{
			// A failure here is logged as fatal and shown in a message box instead of propagating,
			// so the page can be left with only part of its content.
			try
			{
				this.IsDeserializable = false;

				_searchbar = new SearchBarControl(window_context)
				{
					Placeholder = "#search bar placeholder",
				};
				// Only users with the shop-appuser role see the search bar; when it is hidden,
				// HomePageLayout reserves no space for it.
				DeclarationScope.IsVisible[_searchbar] = _wrapper.AuthenticationDetails.CurrentUser.HasRole("shop-appuser");

				_layout = new ResponsiveTable(window_context)
				{
					Padding = new Thickness(0, 0, 0, 0),
					Spacing = 10,
				};

				//Buttons
				_square_grid = new SquareGridLayout(_window_context)
				{
					Spacing = 10,
					MinimumCellSideLength = 150,
				};

				_scrollview = new ScrollView()
				{
					Content = _layout,
					Orientation = ScrollOrientation.Vertical,
				};

				_layout_root = new HomePageLayout(window_context)
				{
					Margin = new Thickness(10, 10, 10, 0),
				};
				// The search bar must be added first and the scroll view second, matching the
				// index checks in HomePageLayout.LayoutChildren.
				_layout_root.Children.Add(_searchbar);
				_layout_root.Children.Add(_scrollview);

				this.Content = _layout_root;
			}
			catch
			(Exception ex)
			{
				Log.Fatal(ex);
				Dialogs.OpenMessageBox(_window_context, ex);
			}
		}

		public override async Task<MenuDefinition> GetMenuAsync()
		{
			return await MenuDefinition_Retail.GetAsync(_window_context);
		}

		/// <summary>
		/// Wires the search command, then appends cells to _layout in display order: the two
		/// sync-status controls, the tile grid, and last the CMS entries, which arrive
		/// asynchronously.
		/// </summary>
		protected async override Task WhenInitializingAsync()
		{
			await base.WhenInitializingAsync();

			// Term and bar text both come from the bar, so a typed search stores the same string
			// in SearchTerms and SearchBarText; the task is not awaited.
			_searchbar.SearchButtonPressedCommand = new Command(e =>
			{
				Tasks.Forget(this._searchAsync(_searchbar.Text, _searchbar.Text));
			});

			// Status Bar 1
			_syncstatus1 = new SyncStateControl1(_window_context);
			_syncstatus2 = new SyncStateControl2(_window_context);

			// Status Bar 2
			_layout.Add(new ResponsiveCell(_window_context)
			{
				IsMeasureContentAllowed = true,
				Content = _syncstatus1,
			});

			_layout.Add(new ResponsiveCell(_window_context)
			{
				IsMeasureContentAllowed = true,
				Content = _syncstatus2,
			});

			// The status controls are refreshed once here and again on every WhenAppearedAsync.
			await _window_context.UpdateAsync(_syncstatus1, _syncstatus2);

			// Visibility is set under a named scope key rather than through IsVisible directly.
			if(!_wrapper.ShouldShowSyncStateOnMainPage())
			{
				_syncstatus1.SetIsVisibleScoped("SyncShouldShowSyncStateOnMainPage", false);
				_syncstatus2.SetIsVisibleScoped("SyncShouldShowSyncStateOnMainPage", false);
			}

			// Buttons
			_layout.Add(new ResponsiveCell(_window_context)
			{
				IsMeasureContentAllowed = true,
				Content = _square_grid,
			});

			// No tile in this block is added for users holding the APPLE role; the CMS tile
			// further down does not depend on that role.
			if(!_wrapper.AuthenticationDetails.CurrentUser.HasRole("APPLE"))
			{
				if(_wrapper.AuthenticationDetails.CurrentUser.HasRole("todo-appuser"))
				{
					// Tiles appear in the order they are added: to-do, incomplete surveys,
					// barcode, NFC, the shop tiles, then CMS.
					this._addTile(out this._entry_todo, "#todo page short", AssetsSyvonex.FONT_ICON_EVENT_AVAILABLE_BLACK, () =>
					{
						_window_context.GetNavigation().NavigateTo(new TodoUpdatePage(_window_context, (todo_cache, u) => new TodoListPage(_window_context, todo_cache, u)));
					});
				}

				if(_wrapper.AuthenticationDetails.CurrentUser.HasRole("fms-appuser"))
				{
					this._addTile(out this._entry_incomplete_surveys, "#incomplete surveys", AssetsSyvonex.FONT_ICON_ASSIGNMENT_BLACK, () =>
					{
						_window_context.GetNavigation().NavigateTo(new FmsListIncompleteSurveysPage(_window_context));
					});
				}

				if(_wrapper.AuthenticationDetails.CurrentUser.HasRole("postool-appuser", "product-appuser"))
				{
					this._addTile(out this._entry_barcode, "#scan barcode", AssetsForms.FONT_ICON_QRCODE_SCAN_BLACK, () =>
					{
						this._handleScanBarcode();
					});
				}

				// The NFC tile is also skipped on iOS; _handleScanNFC checks the platform again.
				if(_wrapper.AuthenticationDetails.CurrentUser.HasRole("nfc-appuser") && global::Platform.IsNot(OperatingSystem.iOS))
				{
					this._addTile(out this._entry_nfc, "#scan nfc tag", AssetsSyvonex.FONT_ICON_NFC_BLACK, () =>
					{
						this._handleScanNFC();
					});
				}

				if(_wrapper.AuthenticationDetails.CurrentUser.HasRole("shop-appuser"))
				{
					this._addTile(out this._entry_shops_nearby, "#shops nearby", AssetsSyvonex.FONT_ICON_GPS_BLACK, () =>
					{
						this._handleSearchGpsList();
					});

					this._addTile(out this._entry_shops_recent, "#last shops", AssetsSyvonex.FONT_ICON_STORE_MALL_DIRECTORY_BLACK, () =>
					{
						this._handleSearchRecentShops();
					});

					// Extra test-shop search tile for root, admin and debug roles, shown only
					// together with the other shop tiles; its button is not kept in a field.
					if(_wrapper.AuthenticationDetails.CurrentUser.HasRole("root", "app-admin", "app-debug"))
					{
						this._addTile(out var _, "#syvonex shops", AssetsSyvonex.FONT_ICON_STORE_MALL_DIRECTORY_BLACK, () =>
						{
							this._handleSearchTestShops();
						});
					}
				}
			}

			if(_wrapper.AuthenticationDetails.CurrentUser.HasRole("cms-appuser"))
			{
				this._addTile(out this._entry_nfc, "#cms button text", AssetsSyvonex.FONT_ICON_NEWSPAPER_VARIANT_BLACK, () =>
				{
					_window_context.GetNavigation().NavigateTo(new CmsPage(_window_context));
				});
			}

			// CMS records are queried off the main thread and then added on the main thread, so
			// they land after the tile grid once the query finishes; initialization does not wait
			// for them.
			if(_wrapper.AuthenticationDetails.CurrentUser.HasRole("cms-appuser"))
			{
				Tasks.Forget(
					Task.Run(() =>
					{
						// Takes in-app CMS records newest first by cms_date, drops repeated ids
						// while keeping the first (newest) of each, and keeps at most 50.
						var cmses = _wrapper.Get<CmsService>().GetBy<CmsModel>(query =>
							query.Where(cms => cms.in_app == 1).
							OrderByDescending(cms => cms.cms_date)
						).DistinctBy(cms => cms.id).Take(50);

						MainThread.Of(_wrapper).BeginInvokeOnMainThread(() =>
						{
							foreach(var cms in cmses)
							{
								// Only records flagged as app buttons and with non-blank button
								// text become menu entries, so fewer than 50 may show.
								if(!string.IsNullOrWhiteSpace(cms.cms_app_button_text) && cms.cms_app_is_button != 0)
								{
									_layout.Add(new ResponsiveCell(_window_context)
									{
										Content = new MenuEntry(_window_context)
										{
											StyleId = $"cms-{cms.id}",
											Text = cms.cms_app_button_text,
											FontIcon = new GoogleFontIcon(cms.cms_app_button_text?.ToLower()?.NullIfEmpty() ?? "new_releases", Color.Black),
											EntryTapped = (s, e) =>
											{
												// The lambda captures this loop's record, so each
												// entry opens its own CMS item.
												CmsControl.HandleClicked(_window_context, cms);
											},
											ImageOpacity = AssetsSyvonex.OPACITY_IC,
											HeightRequest = 32,
										}
									});
								}
							}

							// Root users also get the startup timing text as the last cell.
							if(_wrapper.AuthenticationDetails.CurrentUser.HasRole("root"))
							{
								_layout.Add(new ResponsiveCell(_window_context)
								{
									IsMeasureContentAllowed = true,
									Content = new TextControl(_window_context) {
										LineBreakMode = LineBreakMode.WordWrap,
										Text = StartupPerformance.GetString(),
									},
								});
							}
						});
					})
				);
			}
		}

		/// <summary>
		/// Starts the search progress token, tries the term as a shortcut on a worker thread, and
		/// opens ShopSearchResultPage only when nothing matched; the finally block stops the token
		/// on every path, including exceptions.
		/// </summary>
		private async Task _searchAsync(string search_term, string searchbar_text)
		{
			// Tracked before the lookup, so searches that hit a shortcut are counted too.
			TrackingService.Track(default(TrackingState), "SEARCH", search_term);

			try
			{
				this._window_context.GetWindowProgressHandler().Start(WindowProgressHandler.TokenSearch);

				var found_shortcut = await Task.Run(async () =>
				{
					// When the term matched a shortcut the result page is not opened; navigation
					// progress is only started when it did not.
					if(!await ShopSearchHelper.SearchShortcutAsync(this._window_context, search_term, true))
					{
						PageControl.StartNavigationProgress(this._window_context);
						return false;
					}
					return true;
				});

				// SearchShortcutAsync has already handled a matched shortcut, so the stored search
				// state stays unchanged.
				if(found_shortcut)
					return;

				// Stored before navigating; these values are serialized and used to refill the
				// search bar on the next appearance.
				HomePage.SearchTerms = search_term;
				HomePage.SearchBarText = searchbar_text;

				await this._window_context.GetNavigation().NavigateToAsync(new ShopSearchResultPage(this._window_context));
			}
			finally
			{
				this._window_context.GetWindowProgressHandler().Stop(WindowProgressHandler.TokenSearch);
			}
		}

		/// <summary>
		/// Records the end of startup timing, then refills the search bar from the shared static so
		/// the last search is shown again.
		/// </summary>
		protected override void WhenAppearing()
		{
			StartupPerformance.Add($"{this.GetType().Name}: WhenAppearing");
			StartupPerformance.Finish();

			_searchbar.Text = HomePage.SearchBarText ?? string.Empty;

			base.WhenAppearing();
		}

		/// <summary>
		/// On each appearance, refreshes the status controls and starts background checks and
		/// services. Serialized root state is restored only while the state service is neither
		/// processing nor restoring, and processing starts after the restore finishes.
		/// </summary>
		protected async override Task WhenAppearedAsync()
		{
			DK_Benchmark.SendLog();

			await _window_context.UpdateAsync(_syncstatus1, _syncstatus2);
			_wrapper.Get<TimeStateService>().ScheduleUpdateState();
			_wrapper.Get<AppNotificationService>().UpdateStateThreaded();

			Database.Of(_wrapper).CheckMigration(_window_context);

			_wrapper.Get<LegalService>().CheckIfConsentMissingThreaded(_window_context);
			_wrapper.Get<TimeUserService>().WarnIfLocationNotEnabledButRequired(_window_context);
			await ExpressionPlaygroundOverlay.Get(_window_context).CheckEnabledAsync();
			_wrapper.Get<DeviceHealthService>().SetForegroundStamp();
			_wrapper.Get<DeviceHealthService>().CheckHealth(_window_context, nameof(HomePage));
			_wrapper.Get<OnlineModeService>().EnsureRunning();

			// This guard stops the restore from running again on later appearances once processing
			// is active or a restore is already under way.
			if(!_wrapper.Get<SerializedStateService>().IsProcessing() && !_wrapper.Get<SerializedStateService>().IsRestoring())
			{
				await _wrapper.Get<SerializedStateService>().RestoreRootStateAsync();
				_wrapper.Get<SerializedStateService>().StartProcessing();
			}

			await base.WhenAppearedAsync();
		}

		/// <summary>
		/// Scanner callback: an EAN-13 code is rejected with a hint to scan a serial number
		/// instead. Any other text, including the empty text produced by a null result, goes to
		/// _handleBarcodeAsync. Exceptions are shown and logged inside the callback.
		/// </summary>
		private void _handleScanBarcode()
		{
			BarcodeScannerDialog.OpenScanner(
				base._window_context,
				async result =>
				{
					try {
						string text = (result?.Text ?? string.Empty);
						if(EAN_13.IsValid(text))
						{
							Dialogs.OpenMessageBox(this._window_context, "#the scanned barcode is ean please scan serial number.");
							return;
						}

						await this._handleBarcodeAsync(text);
					}
					catch(Exception ex) {
						Dialogs.OpenMessageBox(this._window_context, "#barcode scanning failed try again later".Translate() + "\n\n" + ex);
						Log.Error(ex);
					}
				},
				false);
		}

		/// <summary>
		/// Returns true when ShopSearchHelper resolved the code as a shortcut; otherwise logs the
		/// code, shows a message with the code put in place of {0}, and returns false.
		/// </summary>
		private async Task<bool> _handleBarcodeAsync(string code)
		{
			if(await ShopSearchHelper.SearchShortcutAsync(this._window_context, code, true))
				return true;

			Log.Error("Barcode Scan: could not find product or postool: " + code);
			Dialogs.OpenMessageBox(this._window_context, "#barcode {0} could not be resolved".Translate().Replace("{0}", (code)));
			return false;
		}

		/// <summary>
		/// Checks the platform even though the tile is already left out on iOS; on iOS it shows a
		/// message and opens no page.
		/// </summary>
		private void _handleScanNFC()
		{
			if(global::Platform.Is(OperatingSystem.iOS))
			{
				Dialogs.OpenMessageBox(_window_context, "NFC", "Das Scannen von NFC-Tags wird auf Apple-Geräten zur Zeit aufgrund technischer Restriktionen nicht unterstützt. Bitte nutzen Sie für diese Funktion ein Android-Gerät.");
				return;
			}

			_window_context.GetNavigation().NavigateTo(new ProductNfcScanPage(_window_context));
		}

		/// <summary>
		/// Clears the bar without touching SearchBarText, so the next WhenAppearing refills the bar
		/// from the stored value.
		/// </summary>
		private void _handleSearchGpsList()
		{
			_searchbar.Text = "";
			ShopSearchResultPage.SearchNearbyShopsThreaded(_window_context);
		}

		private void _handleSearchTestShops()
		{
			Tasks.Forget(this._searchAsync("syvonex", "syvonex"));
		}

		private void _handleSearchAllShops()
		{
			Tasks.Forget(this._searchAsync("all", "all"));
		}

		private void _handleSearchRecentShops()
		{
			// Searches with the term "recent" but stores empty bar text, so the bar stays blank
			// when the page reappears.
			Tasks.Forget(this._searchAsync("recent", ""));
		}

		/// <summary>
		/// The page itself is its only barcode handler.
		/// </summary>
		public override ImmutableArray<IBarcodeEventHandler> GetBarcodeHandlers()
		{
			return ImmutableArray.Create<IBarcodeEventHandler>(this);
		}

		/// <summary>
		/// Runs on a worker thread; hands the lookup to the main thread and returns Handled at
		/// once, without waiting for the code to resolve.
		/// </summary>
		BarcodeHandleResult IBarcodeEventHandler.TryHandleBarcodeOnWorkerThread(BluetoothDeviceDefinition device_definition, BluetoothDevice device, string code)
		{
			MainThread.Of(_wrapper).BeginInvokeOnMainThread(async () =>
			{
				await _handleBarcodeAsync(code);
			});

			return BarcodeHandleResult.Handled;
		}

		/// <summary>
		/// Adds the shared search statics after the base entries, under the same keys that the
		/// state-taking constructor reads.
		/// </summary>
		protected override void _updateSerializableState()
		{
			base._updateSerializableState();

			_serializable_state.SetValue((SettingsKey)"SearchBarText", (SettingsValue)HomePage.SearchBarText);
			_serializable_state.SetValue((SettingsKey)"SearchTerms", (SettingsValue)HomePage.SearchTerms);
		}

		/// <summary>
		/// Recolors a clone of the icon rather than the passed instance, builds a button that runs
		/// the handler on click, and adds it to the grid inside a brand-bordered frame; the button
		/// is returned through the out parameter.
		/// </summary>
		private void _addTile(out SquareButton ref_button, string text, FontIcon fonticon, Action handle_clicked)
		{
			var icon = fonticon.Clone();
			icon.Color = AppStyle.BaseColor;

			ref_button = new SquareButton(this._window_context)
			{
				FontIcon = icon,
				Text = text,
				ClickedCommand = new Command(() => handle_clicked())
			};
			this._square_grid.Children.Add(new FrameControl(this._window_context)
			{
				Margin = new Thickness(3),
				Padding = new Thickness(0),
				Content = ref_button,
				BorderColorType = FrameBorderColorType.Brand,
			});
		}
	}
}
