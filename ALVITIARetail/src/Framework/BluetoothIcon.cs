/*
 * A toolbar button that shows Bluetooth status as animated images: a base image that stays visible
 * and at most one status image (ready, discovery or off) beside it. It registers itself with
 * BluetoothService as a state handler while it has a parent. Each state callback except removal
 * posts a refresh to the main thread. The refresh reads the hardware and discovery state, picks
 * the status image, sets visibility and forces a relayout. A click passes navigation to the
 * Bluetooth overview dialog as the callback of BluetoothExtensions.CheckEnabled.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Forms.Async;
using ALVITIA.Forms.Lock;

namespace ALVITIA.Framework
{
	public class BluetoothIcon : LayoutButton, IBluetoothGlobalStateHandler
	{
		#region Instance Fields

		/// <summary>
		/// Picks the white or black variant of every image; it is read only in the constructor when
		/// the images are created.
		/// </summary>
		public bool _use_white_icons = false;

		private readonly AnimatedImageControl _icon_base;
		private readonly AnimatedImageControl _icon_discovery;
		private readonly AnimatedImageControl _icon_ready;
		private readonly AnimatedImageControl _icon_off;

		#endregion

		public BluetoothIcon(IWindowContext window_context, bool use_white_icons) : base(window_context)
		{
			_use_white_icons = use_white_icons;

			BackgroundColorNormal = AppStyle.ToolbarBackgroundColor;

			WidthRequest = AppStyle.ToolbarHeight;
			HeightRequest = AppStyle.ToolbarHeight;

			_icon_base = new AnimatedImageControl(window_context) { Resource = _use_white_icons ? AssetsForms.IMAGE_BLUETOOTH3_BASE_GIF_WHITE : AssetsForms.IMAGE_BLUETOOTH3_BASE_GIF_BLACK };
			_icon_discovery = new AnimatedImageControl(window_context) { Resource = _use_white_icons ? AssetsForms.IMAGE_BLUETOOTH3_DISCOVERY_GIF_WHITE : AssetsForms.IMAGE_BLUETOOTH3_DISCOVERY_GIF_BLACK };
			_icon_ready = new AnimatedImageControl(window_context) { Resource = _use_white_icons ? AssetsForms.IMAGE_BLUETOOTH3_READY_GIF_WHITE : AssetsForms.IMAGE_BLUETOOTH3_READY_GIF_BLACK };
			_icon_off = new AnimatedImageControl(window_context) { Resource = _use_white_icons ? AssetsForms.IMAGE_BLUETOOTH3_OFF_GIF_WHITE : AssetsForms.IMAGE_BLUETOOTH3_OFF_GIF_BLACK };

			FillControl = new DelegateLayout(window_context, InternalLayoutChildren) { Children = { _icon_base, _icon_discovery, _icon_ready, _icon_off } };

			ClickedCommand = new Command(() => {
				BluetoothExtensions.CheckEnabled(_window_context, () => {
					_window_context.GetNavigation().NavigateTo(() => new BluetoothOverviewDialog(window_context));
				});
			});

			// Starts in the off state, so the off image shows until the first state callback
			// refreshes the icon.
			_updateIcon(BluetoothHardwareState.BT_OFF, BluetoothDiscoveryState.Off);
		}

		protected override void OnParentSet()
		{
			base.OnParentSet();

			// Registration follows the visual tree: attaching adds this handler and detaching
			// removes it, so callbacks are only wanted while the button is shown.
			if (Parent != null)
				_wrapper.Get<BluetoothService>().AddStateHandler(this);
			else
				_wrapper.Get<BluetoothService>().RemoveStateHandler(this);
		}

		#region -	Layout Templates	-

		/// <summary>
		/// Fits a square of 85% of the shorter side, centred. For example, with width 100 and
		/// height 40 the square is 34, x moves by 33 and y by 3.
		/// </summary>
		internal void InternalLayoutChildren(double x, double y, double width, double height)
		{
			var minimum = Math.Min(width, height);
			var icon_size = minimum * 0.85;

			if (width - icon_size > 0.0)
				x += (width - icon_size) / 2;
			if (height - icon_size > 0.0)
				y += (height - icon_size) / 2;

			width = icon_size;
			height = icon_size;

			// With no status image visible, the half-width base image is centred (offset 34/4 =
			// 8.5 in the example). Otherwise the base sits near the left edge (offset 1.7) and the
			// status images share the right half (offset 17).
			if (!_icon_discovery.IsVisible && !_icon_ready.IsVisible && !_icon_off.IsVisible) {
				_icon_base.Layout(new Rectangle(x + width / 2 / 2, y, width / 2, height));
			} else {
				_icon_base.Layout(new Rectangle(x + width / 2 * 0.1, y, width / 2, height));
				_icon_discovery.Layout(new Rectangle(x + width / 2, y, width / 2, height));
				_icon_ready.Layout(new Rectangle(x + width / 2, y, width / 2, height));
				_icon_off.Layout(new Rectangle(x + width / 2, y, width / 2, height));
			}
		}

		#endregion

		/// <summary>
		/// Chooses by priority: hardware not on shows off; on with any known device logically
		/// connected shows ready; otherwise active discovery shows discovery; otherwise no status
		/// image. The base image's visibility is never changed here.
		/// </summary>
		private void _updateIcon(BluetoothHardwareState hardware_state, BluetoothDiscoveryState discovery_state)
		{
			Log.Debug("debug: icon: _updateIcon 1");
			View visible_view = null;

			// from most important to least, choose one to display
			if (hardware_state == BluetoothHardwareState.BT_ON) {
				if (BluetoothDevices.GetKnownDevices(_wrapper).Any(d => d.LogicalConnectionState == BluetoothLogicalConnectionState.Connected))
					visible_view = _icon_ready;
				else if (discovery_state == BluetoothDiscoveryState.Active)
					visible_view = _icon_discovery;
				else
					visible_view = null;
			} else {
				visible_view = _icon_off;
			}

			// Each status image is visible only when it is the chosen one, so at most one of the
			// three shows.
			DeclarationScope.IsVisible[_icon_ready] = _icon_ready == visible_view;
			DeclarationScope.IsVisible[_icon_discovery] = _icon_discovery == visible_view;
			DeclarationScope.IsVisible[_icon_off] = _icon_off == visible_view;

			(FillControl as Layout)?.ForceLayout();

			Log.Debug("debug: icon: _updateIcon 2");
		}

		/// <summary>
		/// State is read when the posted action runs on the main thread, not when the callback
		/// fired. BeginInvokeOnMainThread does not wait for it.
		/// </summary>
		private void _handleStateChanged()
		{
			Log.Debug("debug: icon: _handleStateChanged 1");
			MainThread.Of(_wrapper).BeginInvokeOnMainThread(() => {
				try {
					Log.Debug("debug: icon: _handleStateChanged 2");

					var hardware_state = _wrapper.Get<BluetoothService>().GetHardwareState();
					var discovery_state = _wrapper.Get<BluetoothService>().GetDiscoveryState();

					DeclarationScope.IsVisible[this] = true;
					_updateIcon(hardware_state, discovery_state);
				} catch (Exception e) {
					// Any failure while reading state or updating hides the whole button. The next
					// successful refresh shows it again.
					DeclarationScope.IsVisible[this] = false;
					Log.Error(e);
				}
			});
		}

		void IBluetoothGlobalStateHandler.HandleBluetoothHardwareStateChanged()
		{
			Log.Debug("debug: icon: HandleBluetoothHardwareStateChanged");
			_handleStateChanged();
		}

		void IBluetoothGlobalStateHandler.HandleBluetoothDiscoveryStateChanged()
		{
			Log.Debug("debug: icon: HandleBluetoothDiscoveryStateChanged");
			_handleStateChanged();
		}

		void IBluetoothGlobalStateHandler.HandleBluetoothDeviceStateChanged()
		{
			Log.Debug("debug: icon: HandleBluetoothDeviceStateChanged");
			_handleStateChanged();
		}

		/// <summary>
		/// Treated like a state change so the icon re-reads the current state.
		/// </summary>
		void IBluetoothGlobalStateHandler.HandleHandlerAdded()
		{
			Log.Debug("debug: icon: HandleHandlerAdded");
			_handleStateChanged();
		}

		void IBluetoothGlobalStateHandler.HandleHandlerRemoved()
		{
			// Removal only logs, with the stack trace; the icon keeps its last images.
			Log.Debug("debug: icon: HandleHandlerRemoved " + Environment.StackTrace);
		}
	}
}
