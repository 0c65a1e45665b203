/*
 * Shows a Bluetooth dialog with the hardware state, a scrollable device list, buttons that open
 * device setup or the Bluetooth log, and a checkbox that is saved to settings and filters the
 * list. Tablets anchor it top right under the toolbar; other devices center it at the top.
 * InternalLayoutChildren positions the children by hand through a DelegateLayout, and OnMeasure
 * limits the dialog's overall size. As a Bluetooth event handler it always asks for discovery. It
 * also reports, once per appearance, that failure counters should be reset.
 */
using System.ComponentModel;
using System.Windows.Input;

using Xamarin.Forms;

using ALVITIA;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Standard;
using CheckedChangedEventArgs = ALVITIA.Forms.CheckedChangedEventArgs;

namespace ALVITIA.Framework
{
	public sealed class BluetoothOverviewDialog : DialogControl, IPermissionsDisable, IBluetoothEventHandler
	{

		//
		// Control
		//

		readonly DelegateLayout _layout;

		readonly BluetoothHardwareStateControl _state_control;
		readonly ScrollView _scrollview;
		readonly BluetoothDeviceListControl _device_list;
		readonly IconTextButton _button_add_device;
		readonly TextButton _button_open_logs;

		readonly LabeledCheckBoxControl _checkbox_show_all;

		public BluetoothOverviewDialog (IWindowContext window_context) :
			base (window_context, "#bluetooth")
		{

			if ( global::Platform.Is (UserInterface.Tablet) )
			{
				CloseByTappingOutside = true;
				DialogPlacement = DialogPlacement.TopRight;
				DialogMargin = new Thickness (0.0);
				DialogContainerMargin = new Thickness (0.0, AppStyleBase.ToolbarHeight, 0.0, 0.0);

			}
			else
			{
				CloseByTappingOutside = true;
				DialogPlacement = DialogPlacement.TopCenter;
				DialogMargin = new Thickness (20.0, AppStyleBase.ToolbarHeight + 20, 20.0, AppStyleBase.TabPanelHeight + 20);
			}

			_device_list = new BluetoothDeviceListControl (_window_context);
			if ( global::Platform.Is (UserInterface.Tablet) )
			{
				_device_list.Margin = new Thickness (0.0, 0.0, 20.0, 0.0);
			}

			_scrollview = new ScrollView {
				Content = _device_list
			};
			_state_control = new BluetoothHardwareStateControl (window_context);

			_button_add_device = new IconTextButton (window_context) {
				Text = "#bluetooth device setup".Translate(),
				FontIcon = AssetsSyvonex.FONT_ICON_ADD_CIRCLE_OUTLINE_WHITE,
				BackgroundColorNormal = Color.FromHex ("#0381b6"),
				TextColorNormal = Color.FromHex ("#ffffff"),
				ClickedCommand = new Command (() => 
				{
					// When shown as a dialog it closes itself; otherwise it navigates back first,
					// so the setup page replaces this view instead of stacking on it.
					if (IsDialogOpen)
					{
						CloseDialog ();
					}
					else
					{
						_window_context.GetNavigation ().NavigateBack ();
					}

					_window_context.GetNavigation ().NavigateTo (new HardwareBarcodeScannerSetupPage (_window_context));
					return;
				})
			};
			_button_add_device.IconControl.FontSize = 20.0;

			_button_open_logs = new TextButton (window_context)
			{
				Text = "#bluetooth button open log".Translate(),				
				BackgroundColorNormal = Color.FromHex ("#0381b6"),
				TextColorNormal = Color.FromHex ("#ffffff"),
				ClickedCommand = new Command (() => 
				{
					if (IsDialogOpen)
					{
						CloseDialog ();
					}
					_window_context.GetNavigation ().NavigateTo (new BluetoothLogPage (_window_context));
					return;
				})
			};

			_checkbox_show_all = new LabeledCheckBoxControl (_window_context)
			{
				Text = "#bluetooth show all devices".Translate(),
				Checked = (bool) _wrapper.Settings ().Get (FormsSettings.BluetoothShowAllDevices),
				CheckedChangedCommand = new Command<CheckedChangedEventArgs> ((CheckedChangedEventArgs e) =>
				{
					// Saving first and then calling Update lets the device list reread the new
					// setting and refilter right away.
					_wrapper.Settings ().Set (FormsSettings.BluetoothShowAllDevices, (SettingsValue) e.NewValue);

					_device_list.Update ();
					return;

				})
			};

			var dl = new DelegateLayout (window_context, InternalLayoutChildren);

			dl.Children.Add (_state_control);
			dl.Children.Add (_button_add_device);
			dl.Children.Add (_button_open_logs);
			dl.Children.Add (_checkbox_show_all);
			dl.Children.Add (_scrollview);

			_layout = dl;
			Content = _layout;

			// Each appearance sets the reset flag again, so the Bluetooth side sees one reset
			// request per showing.
			Appeared.Add (0, () => 
			{
				_should_reset_failure_counters = true;
				return;
			});
		}

		//
		// Layout
		//

		[EditorBrowsable (EditorBrowsableState.Never)]
		internal void InternalLayoutChildren (double x, double y, double width, double height)
		{
			// The layout stacks a button row at y+10 and the checkbox at y+52. The state control
			// sits 32+10 below the checkbox top, and the scroll view fills the rest. For example,
			// a state height of 60 gives h2 = 52+32+10+60+10 = 164.
			var state_height = _state_control.HeightRequest;

			var m = 10.0;
			var h1 = 42.0 + m;
			var h2 = h1 + 32.0 + m + state_height + m;

			// The two buttons split the width left after both margins and a 10-unit gap. At width
			// 500 each is 235 wide, and the second starts at x+255.
			var w = (width - 2 * m - 10)/2;

			_state_control.Layout (new Rectangle (x + m, y + h1 + 32.0 + m, width - 2 * m, state_height));
			_button_add_device.Layout (new Rectangle (x + m, y + m, w, 32));
			_button_open_logs.Layout (new Rectangle (x + m + w + 10.0, y + m, w, 32));
			_checkbox_show_all.Layout (new Rectangle (x + m, y + h1, width, 32));
			_scrollview.Layout (new Rectangle (x, y + h2, width, height - h2));
		}

		protected override SizeRequest OnMeasure (double widthConstraint, double heightConstraint)
		{
			var h1 = 42.0 + 10.0;
			var h2 = h1 + 150.0;
			var h3 = h1 + 350.0;

			// A non-positive width falls back to 1000, and any width is then capped at 500. Height
			// is 70% of the constraint, clamped to 202–402; for example, a constraint of 800 gives
			// 560, which becomes 402.
			var width = global::Platform.Is (UserInterface.Tablet) ? widthConstraint * 0.7 : (widthConstraint - 20.0);
			if (width <= 0.0)
			{
				width = 1000.0;
			}

			if (width > 500.0)
			{
				width = 500.0;
			}

			double height = heightConstraint * 0.7;
			if (height < h2)
			{
				height = h2;
			}
			if (height > h3)
			{
				height = h3;
			}

			return new SizeRequest (new Size (width, height));
		}

		//
		// IBluetoothEventHandler
		//

		BluetoothHandleResult IBluetoothEventHandler.HandleBluetoothDiscoveryStateChanged ()
		{
			// Every event callback here returns IndicateIfNeeded and does no refreshing of its
			// own.
			return BluetoothHandleResult.IndicateIfNeeded;
		}

		BluetoothHandleResult IBluetoothEventHandler.HandleBluetoothHardwareStateChanged ()
		{
			return BluetoothHandleResult.IndicateIfNeeded;
		}

		BluetoothHandleResult IBluetoothEventHandler.HandleBluetoothDeviceListChanged ()
		{
			return BluetoothHandleResult.IndicateIfNeeded;
		}

		BluetoothHandleResult IBluetoothEventHandler.HandleBluetoothDeviceStateChanged ()
		{
			return BluetoothHandleResult.IndicateIfNeeded;
		}

		bool IBluetoothEventHandler.ShouldDoBluetoothDiscovery ()
		{
			return true;
		}

		bool _should_reset_failure_counters;

		bool IBluetoothEventHandler.ShouldResetFailureCounters ()
		{
			// The flag is read and cleared in one step, so only the first query after an
			// appearance returns true.
			var value = _should_reset_failure_counters;
			_should_reset_failure_counters = false;
			return value;
		}

	}
}
