/*
 * Edits or creates a single shop record in a form page: the loading step copies the row's fields
 * into the controls and wires each control's change command to write straight back into the same
 * row. The account fields form a four-level cascade (channel, detail channel, account name,
 * cluster) that updateChannelData rebuilds after every selection, guarded by a flag against
 * re-entry. Saving persists the row, then the comment editor, then a user-activity record, and
 * finally navigates back. Closing a shop, whether from the status dropdown or the close button,
 * goes through a confirmation dialog first.
 */
#pragma warning disable
using System;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Models;
using ALVITIA.Retail;
using ALVITIA.Xaml;
using ALVITIA.Xaml.Extensions;
using FFImageLoading.Forms;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Framework;
using ALVITIA.Standard;
using Plugin.Media.Abstractions;

namespace ALVITIA.Retail
{
	[DefaultPagePermissions("shop-appuser")]
	public partial class ShopEditPage : ALVITIA.Framework.EditPage<ShopModel>
	{
		
		// XamlTemplate: EditPage

		private bool _skipUpdateChannelData;
		
		/// <summary>
		/// The page title is chosen from the mode before the body runs, and _row is assigned only
		/// after the chained constructor returns, so anything that reads _row must run later, from
		/// the Initialize methods.
		/// </summary>
		public ShopEditPage(IWindowContext window_context, EditPageMode mode, ShopModel shop) : 
				this(new XamlParamaters(window_context), mode, mode == EditPageMode.Edit ? "EN#Edit shop".Translate() : "EN#New shop".Translate()) {
			_row = shop;
		}

		/// <summary>
		/// Hands the base edit page this page's own save button.
		/// </summary>
		protected override TextButton base_button_save => button_save;

		/// <summary>
		/// Edit mode loads the controls and also wires the close-shop button, which is only
		/// meaningful for an existing shop.
		/// </summary>
		public override async Task InitializeEditModeAsync() {
			_loadControls();
			button_close_shop.ClickedCommand = (AsyncCommand)new Xamarin.Forms.Command(_closeShop);
		}

		/// <summary>
		/// Create mode loads the same controls but hides the close-shop button.
		/// </summary>
		public override async Task InitializeCreateModeAsync() {
			_loadControls();
			DeclarationScope.IsVisible[button_close_shop] = false;
		}

		/// <summary>
		/// Order matters: the row is saved before its comment editor and the activity record, and
		/// navigation back happens only after all three awaits complete, so a failure in any step
		/// leaves the page open.
		/// </summary>
		public override async Task SaveAsync() {
			await _row.SaveAsync();
			await editor_shop_comment.SaveAsync();
			await _createTimeRecordAsync();
			await _window_context.GetNavigation().NavigateBackAsync();
		}

		/// <summary>
		/// Every handler below writes into the shared _row immediately; nothing is buffered until
		/// SaveAsync. If any step throws, the catch logs it and shows a message box, and controls
		/// after the failing one stay unloaded and unwired.
		/// </summary>
		private void _loadControls() {
			try {
				entry_shop_ext_id1.Text = _row.shop_ext_id1;

				dropdown_shop_status.Source = OptionSource.Create(
					() => Wrapper.Get<ListService>().ListShopStatus,
					() => (OptionKey)_row.shop_status);
				// Status changes go through _shopStatusSelected so that choosing the closed status
				// can be confirmed first.
				dropdown_shop_status.OptionSelectedCommand = (AsyncCommand<OptionSelectedEventArgs>)new Xamarin.Forms.Command<OptionSelectedEventArgs>(_shopStatusSelected);

				// Fixed two-entry list: key "0" allows photos and key "1" prohibits them; the
				// selected key is stored back as an unsigned number.
				var options_shop_shop_asset_is_prohibited = new[] {
					new Option { Key = (OptionKey)"0", Title = "#photos are allowed".Translate() },
					new Option { Key = (OptionKey)"1", Title = "#photos are prohibited".Translate() },
				}.ToList();
				dropdown_shop_shop_asset_is_prohibited.Source = OptionSource.Create(
					() => options_shop_shop_asset_is_prohibited,
					() => (OptionKey)_row.shop_shop_asset_is_prohibited);
				dropdown_shop_shop_asset_is_prohibited.OptionSelectedCommand = (AsyncCommand<OptionSelectedEventArgs>)new Xamarin.Forms.Command<OptionSelectedEventArgs>(e => {
					_row.shop_shop_asset_is_prohibited = (uint)e.NewOptionKey;
				});

				dropdown_shop_mapping_citycluster.Source = OptionSource.Create(
					() => Wrapper.Get<ListService>().ListShopMappingCitycluster,
					() => (OptionKey)_row.shop_mapping_citycluster);
				// Choosing a city cluster rebuilds the location dropdown so it lists only
				// locations belonging to the new cluster.
				dropdown_shop_mapping_citycluster.OptionSelectedCommand = (AsyncCommand<OptionSelectedEventArgs>)new Xamarin.Forms.Command<OptionSelectedEventArgs>(e => {
					_row.shop_mapping_citycluster = (string)e.NewOptionKey;
					dropdown_shop_mapping_location.Source = OptionSource.Create(
						() => Wrapper.Get<ListService>().ListShopMappingLocation
							.Select(o => (o.Key.ToString().Split(','), o.Value))
							.Where(o => o.Item1[0] == _row.shop_mapping_citycluster)
							.ToDictionarySafe(o => (OptionKey)o.Item1.Last(), o => o.Item2),
						() => (OptionKey)_row.shop_mapping_location);
				});

				// Location keys are comma-separated, with the cluster in the first part and the
				// location key in the last; for example "C1,L7" is listed only while the cluster
				// is C1 and is offered under the key L7.
				dropdown_shop_mapping_location.Source = OptionSource.Create(
					() => Wrapper.Get<ListService>().ListShopMappingLocation
						.Select(o => (o.Key.ToString().Split(','), o.Value))
						.Where(o => o.Item1[0] == _row.shop_mapping_citycluster)
						.ToDictionarySafe(o => (OptionKey)o.Item1.Last(), o => o.Item2),
					() => (OptionKey)_row.shop_mapping_location);
				dropdown_shop_mapping_location.OptionSelectedCommand = (AsyncCommand<OptionSelectedEventArgs>)new Xamarin.Forms.Command<OptionSelectedEventArgs>(e => {
					_row.shop_mapping_location = (string)e.NewOptionKey;
				});

				dropdown_shop_mapping_shareofshelf.Source = OptionSource.Create(
					() => Wrapper.Get<ListService>().ListShopMappingShareOfShelf,
					() => (OptionKey)_row.shop_mapping_shareofshelf);
				dropdown_shop_mapping_shareofshelf.OptionSelectedCommand = (AsyncCommand<OptionSelectedEventArgs>)new Xamarin.Forms.Command<OptionSelectedEventArgs>(e => {
					_row.shop_mapping_shareofshelf = (string)e.NewOptionKey;
				});

				dropdown_shop_mapping_shopsize.Source = OptionSource.Create(
					() => Wrapper.Get<ListService>().ListShopMappingShopsize,
					() => (OptionKey)_row.shop_mapping_shopsize);
				dropdown_shop_mapping_shopsize.OptionSelectedCommand = (AsyncCommand<OptionSelectedEventArgs>)new Xamarin.Forms.Command<OptionSelectedEventArgs>(e => {
					_row.shop_mapping_shopsize = (string)e.NewOptionKey;
				});

				dropdown_shop_mapping_inhouseshare.Source = OptionSource.Create(
					() => Wrapper.Get<ListService>().ListShopMappingInhouseshare,
					() => (OptionKey)_row.shop_mapping_inhouseshare);
				dropdown_shop_mapping_inhouseshare.OptionSelectedCommand = (AsyncCommand<OptionSelectedEventArgs>)new Xamarin.Forms.Command<OptionSelectedEventArgs>(e => {
					_row.shop_mapping_inhouseshare = (string)e.NewOptionKey;
				});

				editor_shop_mapping_comment.Text = _row.shop_mapping_comment;
				editor_shop_mapping_comment.TextChangedCommand = (AsyncCommand<Xamarin.Forms.TextChangedEventArgs>)new Xamarin.Forms.Command<Xamarin.Forms.TextChangedEventArgs>(e => {
					_row.shop_mapping_comment = e.NewTextValue;
				});

				dropdown_shop_dialogfeld_grade.Source = OptionSource.Create(
					() => Wrapper.Get<ListService>().ListShopDialogfeldGrade,
					() => (OptionKey)_row.shop_dialogfeld_grade);
				dropdown_shop_dialogfeld_grade.OptionSelectedCommand = (AsyncCommand<OptionSelectedEventArgs>)new Xamarin.Forms.Command<OptionSelectedEventArgs>(e => {
					_row.shop_dialogfeld_grade = (int)e.NewOptionKey;
				});

				entry_shop_wlan_ssid.Text = _row.shop_wlan_ssid;
				entry_shop_wlan_ssid.TextChangedCommand = (AsyncCommand<Xamarin.Forms.TextChangedEventArgs>)new Xamarin.Forms.Command<Xamarin.Forms.TextChangedEventArgs>(e => {
					_row.shop_wlan_ssid = e.NewTextValue;
				});

				entry_shop_wlan_password.Text = _row.shop_wlan_password;
				entry_shop_wlan_password.TextChangedCommand = (AsyncCommand<Xamarin.Forms.TextChangedEventArgs>)new Xamarin.Forms.Command<Xamarin.Forms.TextChangedEventArgs>(e => {
					_row.shop_wlan_password = e.NewTextValue;
				});

				dropdown_shop_floor_level_min.Source = OptionSource.Create(
					() => Wrapper.Get<ListService>().ListShopFloorLevel,
					() => (OptionKey)_row._shop_floor_level_min);
				dropdown_shop_floor_level_min.OptionSelectedCommand = (AsyncCommand<OptionSelectedEventArgs>)new Xamarin.Forms.Command<OptionSelectedEventArgs>(e => {
					_row.shop_floor_level_min = (int)e.NewOptionKey;
				});

				dropdown_shop_floor_level_max.Source = OptionSource.Create(
					() => Wrapper.Get<ListService>().ListShopFloorLevel,
					() => (OptionKey)_row._shop_floor_level_max);
				dropdown_shop_floor_level_max.OptionSelectedCommand = (AsyncCommand<OptionSelectedEventArgs>)new Xamarin.Forms.Command<OptionSelectedEventArgs>(e => {
					_row.shop_floor_level_max = (int)e.NewOptionKey;
				});

				entry_shop_opening_year.Text = _row.shop_opening_year.ToString();
				entry_shop_opening_year.TextChangedCommand = (AsyncCommand<Xamarin.Forms.TextChangedEventArgs>)new Xamarin.Forms.Command<Xamarin.Forms.TextChangedEventArgs>(e => {
					// Text that cannot be parsed as an unsigned integer, including an empty entry,
					// is stored as 0.
					_row.shop_opening_year = e.NewTextValue.ToIntegerUnsigned(0u);
				});
				// The year must be greater than 1900, so a blank or unparsable entry (stored as 0)
				// fails validation; "1995" passes and "1899" fails.
				ViewProperties.SetValidationFunction(entry_shop_opening_year, bindable => _row.shop_opening_year > 1900u);

				// Only the display text is loaded here; this editor is changed through the
				// day/time dialog wired further down, not by typing.
				editor_shop_openinghours_bitmask.Text = _row.shop_openinghours;

				entry_shop_employee.Text = _row.shop_employee.ToString();
				entry_shop_employee.TextChangedCommand = (AsyncCommand<Xamarin.Forms.TextChangedEventArgs>)new Xamarin.Forms.Command<Xamarin.Forms.TextChangedEventArgs>(e => {
					_row.shop_employee = e.NewTextValue.ToIntegerUnsigned(0u);
				});

				entry_shop_floorsalesmen_hhp.Text = _row.shop_floorsalesmen_hhp.ToString();
				entry_shop_floorsalesmen_hhp.TextChangedCommand = (AsyncCommand<Xamarin.Forms.TextChangedEventArgs>)new Xamarin.Forms.Command<Xamarin.Forms.TextChangedEventArgs>(e => {
					_row.shop_floorsalesmen_hhp = e.NewTextValue.ToIntegerUnsigned(0u);
				});

				entry_shop_size_total.Text = _row.shop_size_total.ToString();
				entry_shop_size_total.TextChangedCommand = (AsyncCommand<Xamarin.Forms.TextChangedEventArgs>)new Xamarin.Forms.Command<Xamarin.Forms.TextChangedEventArgs>(e => {
					_row.shop_size_total = e.NewTextValue.ToIntegerUnsigned(0u);
				});

				entry_shop_size_av.Text = _row.shop_size_av.ToString();
				entry_shop_size_av.TextChangedCommand = (AsyncCommand<Xamarin.Forms.TextChangedEventArgs>)new Xamarin.Forms.Command<Xamarin.Forms.TextChangedEventArgs>(e => {
					_row.shop_size_av = e.NewTextValue.ToIntegerUnsigned(0u);
				});

				entry_shop_size_hhp.Text = _row.shop_size_hhp.ToString();
				entry_shop_size_hhp.TextChangedCommand = (AsyncCommand<Xamarin.Forms.TextChangedEventArgs>)new Xamarin.Forms.Command<Xamarin.Forms.TextChangedEventArgs>(e => {
					_row.shop_size_hhp = e.NewTextValue.ToIntegerUnsigned(0u);
				});

				// The shop comment is loaded through its own editor and persisted separately in
				// SaveAsync.
				editor_shop_comment.LoadReferenceRowThreaded(_row, "shop_comment");

				// One checkbox is created for each division on the same server as the shop;
				// divisions with the zero identifier are skipped.
				foreach (var division in Wrapper.Get<ListDivisionService>().CachedData.GetBy(r => r.server_id == _row.server_id)) {
					if (division.id != RowIdentifier.Zero) {
						var checkbox = new LabeledCheckBoxControl(_window_context) {
							Text = division.division_title,
							Checked = _row._shop_has_division.Contains(division.id),
							CheckedChangedCommand = new Xamarin.Forms.Command<ALVITIA.Forms.CheckedChangedEventArgs>(e => {
								// Each toggle copies the current divisions into a set, adds or
								// removes this one, and stores the result as a sorted immutable
								// array, so duplicates cannot appear and the order stays stable.
								var divisions = new HashSet<RowIdentifier>(_row._shop_has_division);
								if (e.NewValue) {
									divisions.Add(division.id);
								} else {
									divisions.Remove(division.id);
								}
								_row._shop_has_division = divisions.OrderBy(i => i).ToImmutableArray();
							})
						};
						var cell = new ResponsiveCell(_window_context) { S = 50, M = 33, L = 25, Content = checkbox };
						body_sortiment.Add(cell);
					}
				}

				// Each level of the account cascade passes how many levels below it should be
				// cleared: channel clears 3, detail channel 2, account name 1, cluster 0.
				dropdown_account_channel.OptionSelectedCommand = (AsyncCommand<OptionSelectedEventArgs>)new Xamarin.Forms.Command<OptionSelectedEventArgs>(e => {
					_row.shop_channel = (string)e.NewOptionKey;
					updateChannelData(3);
				});
				dropdown_account_detail_channel.OptionSelectedCommand = (AsyncCommand<OptionSelectedEventArgs>)new Xamarin.Forms.Command<OptionSelectedEventArgs>(e => {
					_row.shop_detail_channel = (string)e.NewOptionKey;
					updateChannelData(2);
				});
				dropdown_account_name.OptionSelectedCommand = (AsyncCommand<OptionSelectedEventArgs>)new Xamarin.Forms.Command<OptionSelectedEventArgs>(e => {
					_row.shop_account = (string)e.NewOptionKey;
					updateChannelData(1);
				});
				dropdown_account_cluster.OptionSelectedCommand = (AsyncCommand<OptionSelectedEventArgs>)new Xamarin.Forms.Command<OptionSelectedEventArgs>(e => {
					_row.shop_channel_cluster = (string)e.NewOptionKey;
					updateChannelData(0);
				});

				editor_shop_openinghours_bitmask.ClickedCommand = new Xamarin.Forms.Command(() => {
					// When the shop has opening-hours text but no bitmask yet, the text is copied
					// to _shop_openinghours_old before the dialog can overwrite it.
					if (!string.IsNullOrWhiteSpace(_row.shop_openinghours) && string.IsNullOrEmpty(_row.shop_openinghours_bitmask_hex)) {
						_row._shop_openinghours_old = _row.shop_openinghours;
					}
					Log.Debug("shop_openinghours_bitmask_hex: " + _row.shop_openinghours_bitmask_hex);
					var dialog = new DayTimeDialog(_window_context, "#shop_openinghours");
					// A missing bitmask is loaded as an empty string.
					dialog.Load(new DayTimeData(_row.shop_openinghours_bitmask_hex ?? string.Empty));
					dialog.OpenDialog();
					// On Done, the hex bitmask and its localized text are both stored, and the
					// text is shown in the editor, keeping the two representations in step.
					dialog.Done += (_s, _e) => {
						_row.shop_openinghours_bitmask_hex = _e.Data.ToHexString();
						string text = _e.Data.FormatLocal(_wrapper.GetLanguage());
						editor_shop_openinghours_bitmask.Text = text;
						_row.shop_openinghours = text;
					};
				});
				// Valid only if the bitmask has at least one day/time set.
				ViewProperties.SetValidationFunction(editor_shop_openinghours_bitmask, bindable => DayTimeData.IsAnythingSet(_row.shop_openinghours_bitmask_hex ?? string.Empty));

				// Builds the account dropdowns from the row's stored values without clearing
				// anything.
				updateChannelData(0);
			} catch (Exception ex) {
				Log.Error(ex);
				Dialogs.OpenMessageBox(_window_context, ex);
			}
		}

		/// <summary>
		/// resetFields sets how many of the fields below the changed one are cleared: 3 clears
		/// detail channel, account and cluster; 2 clears account and cluster; 1 clears only
		/// cluster; 0 clears nothing. The flag makes any call that arrives while an update is in
		/// progress return at once.
		/// </summary>
		private void updateChannelData(int resetFields) {
			if (_skipUpdateChannelData) {
				return;
			}
			_skipUpdateChannelData = true;

			if (resetFields >= 3) {
				_row.shop_detail_channel = string.Empty;
			}
			if (resetFields >= 2) {
				_row.shop_account = string.Empty;
			}
			if (resetFields >= 1) {
				_row.shop_channel_cluster = string.Empty;
			}

			IReadOnlyList<ListAccountModel> list_accounts = _wrapper.Get<ListAccountService>().CachedData.GetAll();

			// Blank fields act as wildcards. With accounts A (X, D1, N1, C1) and B (X, D2, N2,
			// C2), choosing channel X matches both and nothing is filled in; if only A had channel
			// X, all four fields would be taken from A.
			var matching = list_accounts.Where(lta =>
				(string.IsNullOrWhiteSpace(_row.shop_channel) || lta.account_channel == _row.shop_channel)
				&& (string.IsNullOrWhiteSpace(_row.shop_detail_channel) || lta.account_detail_channel == _row.shop_detail_channel)
				&& (string.IsNullOrWhiteSpace(_row.shop_account) || lta.account_name == _row.shop_account)).ToArray();
			if (matching.Length == 1) {
				var account = matching.FirstOrDefault();
				_row.shop_channel = account.account_channel;
				_row.shop_detail_channel = account.account_detail_channel;
				_row.shop_account = account.account_name;
				_row.shop_channel_cluster = account.account_cluster;
			}

			// Each lower dropdown lists only the distinct sorted values that fit every level above
			// it, so an empty upper level leaves everything below it without options.
			dropdown_account_channel.Source = OptionSource.Create(() => list_accounts
				.Select(lta => lta.account_channel)
				.Distinct()
				.OrderBy(s => s)
				.Select(Option.FromString));
			dropdown_account_detail_channel.Source = OptionSource.Create(() => list_accounts
				.Where(lta => lta.account_channel == _row.shop_channel)
				.Select(lta => lta.account_detail_channel)
				.Distinct()
				.OrderBy(s => s)
				.Select(Option.FromString));
			dropdown_account_name.Source = OptionSource.Create(() => list_accounts
				.Where(lta => lta.account_channel == _row.shop_channel && lta.account_detail_channel == _row.shop_detail_channel)
				.Select(lta => lta.account_name)
				.Distinct()
				.OrderBy(s => s)
				.Select(Option.FromString));
			dropdown_account_cluster.Source = OptionSource.Create(() => list_accounts
				.Where(lta => lta.account_channel == _row.shop_channel && lta.account_detail_channel == _row.shop_detail_channel && lta.account_name == _row.shop_account)
				.Select(lta => lta.account_cluster)
				.Distinct()
				.OrderBy(s => s)
				.Select(Option.FromString));

			// A dropdown is enabled only while it has entries.
			ValidationScope.IsEnabled[dropdown_account_channel] = !dropdown_account_channel.IsEmpty;
			ValidationScope.IsEnabled[dropdown_account_detail_channel] = !dropdown_account_detail_channel.IsEmpty;
			ValidationScope.IsEnabled[dropdown_account_name] = !dropdown_account_name.IsEmpty;
			ValidationScope.IsEnabled[dropdown_account_cluster] = !dropdown_account_cluster.IsEmpty;

			// A level counts as valid when it offers no non-empty option or when a value is
			// already chosen, so levels with nothing to pick never block saving.
			ValidationScope.IsValid[dropdown_account_channel] = !dropdown_account_channel.Options.Any(o => !o.IsEmpty) || !string.IsNullOrWhiteSpace(_row.shop_channel);
			ValidationScope.IsValid[dropdown_account_detail_channel] = !dropdown_account_detail_channel.Options.Any(o => !o.IsEmpty) || !string.IsNullOrWhiteSpace(_row.shop_detail_channel);
			ValidationScope.IsValid[dropdown_account_name] = !dropdown_account_name.Options.Any(o => !o.IsEmpty) || !string.IsNullOrWhiteSpace(_row.shop_account);
			ValidationScope.IsValid[dropdown_account_cluster] = !dropdown_account_cluster.Options.Any(o => !o.IsEmpty) || !string.IsNullOrWhiteSpace(_row.shop_channel_cluster);

			// The displayed selections are refreshed from the row, which may just have been
			// cleared or auto-filled above.
			dropdown_account_channel.SelectedOption = Option.FromString(_row.shop_channel);
			dropdown_account_detail_channel.SelectedOption = Option.FromString(_row.shop_detail_channel);
			dropdown_account_name.SelectedOption = Option.FromString(_row.shop_account);
			dropdown_account_cluster.SelectedOption = Option.FromString(_row.shop_channel_cluster);

			// The account id is set only when all four fields exactly match one cached account
			// row, and falls back to RowIdentifier.Zero otherwise.
			_row.shop_account_id = _wrapper.Get<ListAccountService>().CachedData.GetRow(o =>
				o.account_channel == _row.shop_channel
				&& o.account_detail_channel == _row.shop_detail_channel
				&& o.account_name == _row.shop_account
				&& o.account_cluster == _row.shop_channel_cluster)?.id ?? RowIdentifier.Zero;

			_skipUpdateChannelData = false;
		}

		public override async Task<MenuDefinition> GetMenuAsync() {
			return await MenuDefinition_Shop.GetAsync(_window_context, _row);
		}

		protected override void WhenAppeared() {
			base.WhenAppeared();
			gridtable.RecalculateGridTable();
		}

		/// <summary>
		/// This page adds no page-level checks after the base validation.
		/// </summary>
		protected override async Task<bool> _validatePageAfterAsync() {
			return true;
		}

		/// <summary>
		/// Without a row there is nothing to record; otherwise a shop activity entry is added with
		/// an empty callback, so no extra JSON fields are filled.
		/// </summary>
		protected async Task _createTimeRecordAsync() {
			if (_row == null) {
				return;
			}
			await _row.AddUserActivityAsync(_window_context, (TimeRecordModel.JsonShop json) => { });
		}

		/// <summary>
		/// After confirmation, the status is set to the same "geschlossen" key that
		/// _shopStatusSelected guards, and a save is triggered; cancelling changes nothing.
		/// </summary>
		private void _closeShop() {
			var parameters = new ConfirmDialogParameters(_window_context) {
				Title = "#shop",
				Message = "#are you sure the shop is really permanently closed?",
				ButtonConfirm = "#yes",
				ButtonCancel = "#no"
			};
			parameters.HandleResult = res => {
				if (res) {
					_row.shop_status = "geschlossen";
					TriggerSave();
				}
			};
			Dialogs.OpenConfirmDialog(parameters);
		}

		/// <summary>
		/// Selecting "geschlossen" is not written until confirmed; cancelling puts the dropdown
		/// back on the previous option, and the row keeps its old status. Any other status is
		/// stored at once.
		/// </summary>
		private void _shopStatusSelected(OptionSelectedEventArgs e) {
			if (e.NewOptionKey == (OptionKey)"geschlossen") {
				var parameters = new ConfirmDialogParameters(_window_context) {
					Message = "#shop_status warning closed",
					ButtonConfirm = "#yes",
					ButtonCancel = "#no"
				};
				parameters.HandleResult = res => {
					if (res) {
						_row.shop_status = (string)e.NewOptionKey;
						return;
					}
					dropdown_shop_status.SelectedOption = e.OldOption;
				};
				Dialogs.OpenConfirmDialog(parameters);
				return;
			}
			_row.shop_status = (string)e.NewOptionKey;
		}
        
		#pragma warning restore
    }
}
