using ALVITIA.Framework;
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Network.Http;
using ALVITIA.Standard;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ALVITIA.Retail {
	public sealed class FormCheckoutPage : DialogControl, IPermissionsDisable, IOnlineModeBlockingPage {

		/// <summary>
		/// The rollout is also stored in the serialized state under "rollout", which the
		/// state-based constructor reads back to rebuild the page.
		/// </summary>
		private readonly IRolloutViewModel _rollout;
		private readonly CachedImageControl _status_image;
		private readonly IconControl _status_icon;
		private readonly TextButton _button_ok;
		private readonly TextControl _text_description;

		/// <summary>
		/// Largest total of queued rows, assets and pending thumbnails seen so far. It serves as
		/// the denominator of the progress text and only grows during the page's lifetime.
		/// </summary>
		private int _highest_count_queued_items;

		public FormCheckoutPage(IWindowContext window_context, SerializedState state) :
			this(window_context, (state.GetPart<IRolloutViewModel>("rollout", window_context) ?? throw new ArgumentNullException("rollout"))) {

		}

		public FormCheckoutPage(IWindowContext window_context, IRolloutViewModel rollout) : base(window_context, "#form checkout page title") {

			if (rollout == null) {
				throw new ArgumentNullException(nameof(rollout));
			}
			_rollout = rollout;

			_serializable_state.SetPart("rollout", rollout);

			// When check-in is enabled, the page is isolated and GetMenuAsync returns an empty
			// menu; otherwise it returns the shop's menu.
			IsIsolatedPage = rollout.IsCheckinEnabled();

			{
				var obj = new CachedImageControl(window_context) {
					BitmapOptimizations = false,
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center,
					WidthRequest = 220,
					HeightRequest = 220,
				};
				_status_image = obj;
			}

			{
				_status_icon = new IconControl(window_context) {
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center,
					WidthRequest = 220,
					HeightRequest = 220,
					SizeRequest = 220,
					FontSize = 180,
				};
			}

			{
				var obj = new TextControl(window_context) {
					FontSize = AppStyleBase.DefaultFontSize + 8,
					LineBreakMode = LineBreakMode.WordWrap,
					HorizontalTextAlignment = TextAlignment.Center,
					VerticalTextAlignment = TextAlignment.Start,
				};

				_text_description = obj;
			}

			{
				_button_ok = new TextButton(window_context) {
					ColorType = ColorType.Action,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Text = "#form checkout button ok".Translate(),
					ClickedCommand = new Command(() => Tasks.Forget(_handleCheckoutAsync())),
				};
			}

			{
				var obj = new DelegateLayout(window_context, InternalLayoutChildren);
				obj.Children.Add(_status_image);
				obj.Children.Add(_status_icon);
				obj.Children.Add(_text_description);
				obj.Children.Add(_button_ok);

				Content = obj;
			}

			{
				// Each appearance increments the counter and captures the new value. A loop's
				// predicate stays true only until a later Appearing or Disappearing increments it
				// again. Example: appear (g=1), then disappear (latest=2), and loop 1 exits at its
				// next check.
				var generation_latest = 0;
				Appearing.Add(0, () => {
					var g = ++generation_latest;

					// The loop runs off the UI thread; every control update inside it is sent back
					// through the main thread.
					Tasks.Forget(Task.Run(async () => {
						await _loopAsync(() => g == generation_latest);
					}));
				});

				Disappearing.Add(0, () => {
					++generation_latest;
				});
			}
		}

		/// <summary>
		/// Runs on a background task. If any required action has an empty status, it asks for
		/// confirmation and calls handle_ok only on confirm; otherwise it calls handle_ok directly,
		/// still off the calling thread.
		/// </summary>
		public static void CheckRequiredActions(IWindowContext window_context, IRolloutViewModel rollout, Action handle_ok) {

			Tasks.Forget(Task.Run(() => {
				var exists_missing_required_action = rollout.GetAllActions().Any(a => a.IsRequired() && string.IsNullOrEmpty(a.GetStatus()));
				if (exists_missing_required_action) {
					var cpd = new ConfirmDialogParameters(window_context) {
						Title = "#form checkout page title",
						Message = "#form checkout warning not everything edited",
						ButtonConfirm = "#ok",
						ButtonCancel = "#cancel",
						HandleResult = async (res) => {
							if (res) {
								handle_ok();
							}
						},
					};
					Dialogs.OpenConfirmDialog(cpd);

				} else {
					handle_ok();
				}
			}));
		}

		public override async Task<MenuDefinition> GetMenuAsync() {

			if (_rollout.IsCheckinEnabled()) {
				return MenuDefinition.GetEmpty(_window_context);

			} else {
				return await MenuDefinition_Shop.GetAsync(_window_context, _rollout.GetShop());
			}
		}

		private async Task _loopAsync(Func<bool> still_running) {

			var svcOnlineMode = _wrapper.Get<OnlineModeService>();
			QueueState queue_state = _wrapper.Get<QueueStateService>().ReportState(_window_context);
			OnlineModeState onlinemode_state = svcOnlineMode.State;

			await MainThread.Of(_wrapper).InvokeOnMainThreadAsync(() => {
				_updateState(onlinemode_state, queue_state);
			});

			// The checkout time is written on every appearance, because each appearance starts a
			// new loop.
			await _rollout.SetCheckoutTimeAsync(UnixTimestamp.Now);
			
			await Task.Delay(2000);
			// Online mode is first triggered two seconds after the initial snapshot is shown.
			svcOnlineMode.Trigger(true);

			for (var i = 0 ;  still_running() ;  ++i) {
				onlinemode_state = svcOnlineMode.State;
				// Queue state is refreshed on iterations 0 to 4 and then on every fourth (8, 12,
				// ...). Iterations 5 to 7 reuse the snapshot from 4, so the exit check can lag by
				// up to three 500 ms delays.
				if (i < 5 || (i % 4) == 0) {
					queue_state = _wrapper.Get<QueueStateService>().ReportState(_window_context);
				}

				await MainThread.Of(_wrapper).InvokeOnMainThreadAsync(() => {
					_updateState(onlinemode_state, queue_state);
				});

				await Task.Delay(500);

				// Exits once rows, shop assets and files are all zero; pending thumbnails alone do
				// not keep the loop running. The check follows the update and the delay, so the
				// final state stays displayed.
				if (queue_state.CountQueuedRows == 0 && queue_state.CountQueuedShopAssets == 0 && queue_state.CountQueuedFiles == 0) {
					break;
				}
				// Re-triggers online mode whenever it drops back to idle while uploads remain.
				if (onlinemode_state == OnlineModeState.IDLE) {
					svcOnlineMode.Trigger(true);
				}
			}
		}

		/// <summary>
		/// Writes to controls, so callers run it on the main thread.
		/// </summary>
		private void _updateState(OnlineModeState onlinemode_state, QueueState queue_state) {
			string text = "";

			var count_queued_rows = queue_state.CountQueuedRows;
			var count_queued_assets = queue_state.CountQueuedShopAssets + queue_state.CountQueuedFiles;
			var count_pending_thumbnails_assets = queue_state.CountThumbnailsPendingShopAssets + queue_state.CountThumbnailsPendingFiles;
			// Pending thumbnails count toward the progress total but not toward the "everything
			// uploaded" test.
			var count_queued_items = count_queued_rows + count_queued_assets + count_pending_thumbnails_assets;

			if (count_queued_items > _highest_count_queued_items) {
				_highest_count_queued_items = count_queued_items;
			}

			if (count_queued_rows == 0 && count_queued_assets == 0) {
				text += "#form checkout everything is uploaded".Translate();

			} else {
				// Example: highest total 10 and 4 now queued gives "Upload: 6 / 10".
				text += $"Upload:\n\n{_highest_count_queued_items - count_queued_items} / {_highest_count_queued_items}";
			}

			text += " \n \n";
			// Only WAIT_INTERNET and DISABLED add a status line; other states leave just the
			// separator.
			switch (onlinemode_state) {
				case OnlineModeState.WAIT_INTERNET: text += "#form checkout online mode state wait internet".Translate(); break;
				case OnlineModeState.DISABLED: text += "#form checkout online mode state disabled".Translate(); break;
			}


			ImageResource icon_resource;
			FontIcon icon_fonticon;

			// When all uploads are done, the check icon in the Done color wins regardless of
			// online state.
			if (count_queued_rows == 0 && count_queued_assets == 0) {

				icon_resource = null;
				icon_fonticon = AssetsForms.FONT_ICON_CLOUD_CHECK_OUTLINE_BLACK.CloneWithColor(LayoutButton.ColorTypeMapping.Get(ColorType.Done, Color.Black));

			} else {
				switch (onlinemode_state) {
					default:
						icon_resource = null;
						icon_fonticon = AssetsForms.FONT_ICON_CLOUD_OUTLINE_BLACK.CloneWithColor(LayoutButton.ColorTypeMapping.Get(ColorType.Title, Color.Black));
						break;

					case OnlineModeState.IDLE:
					case OnlineModeState.QUEUED:
					case OnlineModeState.WAIT_API_CONNECTIVITY:
					case OnlineModeState.SOON_RUNNING:
					case OnlineModeState.DONE:
						icon_resource = null;
						icon_fonticon = AssetsForms.FONT_ICON_CLOUD_OUTLINE_BLACK.CloneWithColor(LayoutButton.ColorTypeMapping.Get(ColorType.Info, Color.Black));
						break;

					case OnlineModeState.WAIT_INTERNET:
					case OnlineModeState.WAIT_SYNC_PAGE:
					case OnlineModeState.DISABLED:
						icon_resource = null;
						icon_fonticon = AssetsForms.FONT_ICON_WEATHER_CLOUDY_ALERT_BLACK.CloneWithColor(LayoutButton.ColorTypeMapping.Get(ColorType.Bad, Color.Black));
						break;

					case OnlineModeState.RUNNING:
						icon_resource = null;
						icon_fonticon = AssetsForms.FONT_ICON_CLOUD_SYNC_OUTLINE_BLACK.CloneWithColor(LayoutButton.ColorTypeMapping.Get(ColorType.Info, Color.Black));
						break;

					// NONE leaves both values null, so the final branch below hides both controls.
					case OnlineModeState.NONE:
						icon_resource = null;
						icon_fonticon = null;
						break;
				}
			}


			// Assigns only on change, so repeated identical snapshots don't reset the property.
			if (_text_description.Text != text) {
				_text_description.Text = text;
			}

			if (icon_resource != null) {
				ALVITIA.Forms.Properties.DeclarationScope.IsVisible[_status_image] = true;
				ALVITIA.Forms.Properties.DeclarationScope.IsVisible[_status_icon] = false;

				if (_status_image.Resource != icon_resource) {
					_status_image.Resource = icon_resource;
				}

			} else if (icon_fonticon != null) {
				ALVITIA.Forms.Properties.DeclarationScope.IsVisible[_status_image] = false;
				ALVITIA.Forms.Properties.DeclarationScope.IsVisible[_status_icon] = true;

				if (_status_icon.FontIcon != icon_fonticon) {
					_status_icon.FontIcon = icon_fonticon;
				}

			} else {
				ALVITIA.Forms.Properties.DeclarationScope.IsVisible[_status_image] = false;
				ALVITIA.Forms.Properties.DeclarationScope.IsVisible[_status_icon] = false;
			}
		}

		private async Task _handleCheckoutAsync() {

			var queue_state = _wrapper.Get<QueueStateService>().ReportState(_window_context);
			// The message box does not stop checkout; navigation follows at once. Pending
			// thumbnails are not checked.
			if (queue_state.CountQueuedRows != 0 || queue_state.CountQueuedShopAssets != 0 || queue_state.CountQueuedFiles != 0) {
				Dialogs.OpenMessageBox(_window_context, "#form checkout page title", "#form checkout warning not everything uploaded");
			}

			await _actuallyCheckoutAsync();
		}

		private async Task _actuallyCheckoutAsync() {
			// Clearing history after the forward navigation prevents going back to this checkout
			// page.
			await _window_context.GetNavigation().NavigateToAsync(new TodoUpdatePage(_window_context, (todo_cache, u) => new TodoListPage(_window_context, todo_cache, u), null), NavigationFlags.Forwards);
			await _window_context.GetNavigation().ClearHistoryAsync();
		}

		/// <summary>
		/// Lays the button along the bottom, with the text in the lower half of the remaining space
		/// and the icon and image sharing the upper half. Example: height 600, button 50 gives a
		/// button offset of 540, text from 270 with height 270, and icon region 0 to 270.
		/// </summary>
		private void InternalLayoutChildren(double x, double y, double width, double height) {

			var button_height = ((double)AppStyleBase.DefaultButtonHeight);

			var b_region_offset_y = (height - button_height - 10);

			_button_ok.Layout(new Rectangle(x, y + b_region_offset_y, width, button_height).Deflate(10));

			var t_region_offset_y = (int)(b_region_offset_y * 0.5);
			var t_height = b_region_offset_y - t_region_offset_y;
			_text_description.Layout(new Rectangle(x, y + t_region_offset_y, width, t_height).Deflate(10));

			var i_region_offset_y = 0d;
			var i_region_height = (double)t_region_offset_y;
			Xamarin.Forms.Layout.LayoutChildIntoBoundingRegion(_status_icon, new Rectangle(x + i_region_offset_y, y, width, i_region_height).Deflate(new Thickness(10).HalfLeft()));
			Xamarin.Forms.Layout.LayoutChildIntoBoundingRegion(_status_image, new Rectangle(x + i_region_offset_y, y, width, i_region_height).Deflate(new Thickness(10).HalfLeft()));
		}

		bool IOnlineModeBlockingPage.IsBlockingOnlineMode() {
			return false;
		}
	}
}
