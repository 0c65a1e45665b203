namespace ALVITIA.Framework
{
	using System.Collections.Immutable;
	using System.Linq;
	using System.Threading;
	using System.Threading.Tasks;
	using ALVITIA.AppFramework;
	using ALVITIA.Diagnostics;
	using ALVITIA.Exchange;
	using ALVITIA.Forms;
	using Newtonsoft.Json;
	using Xamarin.Forms;

	/// <summary>
	/// Vertical list of device rows, refreshed every 500 ms on a background task while it has a
	/// parent.
	/// </summary>
	public sealed class BluetoothDeviceListControl : Layout<View>
	{
		/// <summary>
		/// Shared by all instances: each new parent starts a loop with a new id and any older loop
		/// ends at its next check.
		/// </summary>
		private static long _max_id;

		private readonly IWindowContext _window_context;
		private readonly Wrapper _wrapper;

		private ImmutableArray<BluetoothDevice> _devices_current;
		private string _hash_current;
		private bool _rebuild_list;

		public BluetoothDeviceListControl(IWindowContext window_context)
		{
			_window_context = window_context;
			_wrapper = window_context.Wrapper;

			Padding = new Thickness(10, 0, 10, 10);
		}

		protected override void OnParentSet()
		{
			base.OnParentSet();

			if (Parent != null)
			{
				// Worker thread, that updates all devices if necessary.
				// The worker thread stops operation, when there parent was changed.
				//
				// We do not update immediately but wait for the first update event, caused by
				// when bt interfaces are read and updated for the first time, because there is
				// a tendency to destroy and create devices on these bt interface updates.
				// It would be useless, updating controls created some milliseconds ago,
				// when new controls will be created immediately after.

				var id = Interlocked.Increment(ref _max_id);
				Tasks.Forget(Task.Run(async () =>
				{
					// Forces a full rebuild on the first pass, even if the state hash equals the
					// previous one.
					_rebuild_list = true;
					while (id == _max_id)
					{
						if (id == _max_id)
						{
							_updateListOnWorkerThread();
						}

						await Task.Delay(500);
					}
				}));
			}
			else
			{
				// Bumping the id stops the running loop when the control is detached.
				_max_id++;
			}
		}

		public void Update() => _rebuild_list = true;

		private void _updateListOnWorkerThread()
		{
			var show_all_devices = (bool)_wrapper.Settings().Get(FormsSettings.BluetoothShowAllDevices);
			var devices = BluetoothDevices.GetKnownDevices(_wrapper).ToImmutableArray();
			var hash = devices.GetStateHash();
			// Only a change of the state hash or an explicit rebuild request touches the UI;
			// otherwise the pass does nothing.
			if (_hash_current != hash || _rebuild_list)
			{
				_hash_current = hash;
				_devices_current = devices;

				// Children may only be changed on the main thread; the worker waits so that passes
				// never overlap.
				MainThread.Of(_wrapper).WaitForInvokeOnMainThread(() =>
				{
					// Remove no device info.

					foreach (var child in Children.OfType<BluetoothNoDevicesFoundControl>().ToArray())
					{
						Children.Remove(child);
					}

					// Remove all devices that are not existing anymore.

					foreach (var child in Children.OfType<BluetoothDeviceControl>().ToArray())
					{
						// On a rebuild every row is dropped and recreated, otherwise only rows
						// whose device is gone.
						if (_rebuild_list || !devices.Contains(child.Device))
						{
							Children.Remove(child);
						}
					}

					// Sort devices.

					IEnumerable<BluetoothDevice> devices_sorted = devices
						.OrderBy(o => o switch
						{
							var d when d.LogicalConnectionState == BluetoothLogicalConnectionState.Connected => 1,
							var d when d.BondState == BluetoothBondState.Bonded => 2,
							var d when d.DiscoveredState == BluetoothDiscoveredState.Found => 3,
							_ => 3,
						})
						.ThenByDescending(d => d.Id);
					if (!show_all_devices)
					{
						devices_sorted = devices_sorted
							.Where(d => !d.IsFake && d.Definition is IHardwareBarcodeScanner);
					}

					// Add new devices.

					foreach (var device in devices_sorted)
					{
						// Existing rows are kept, so new rows are appended after them and the sort
						// only holds for freshly built lists.
						if (Children.None(v => v is BluetoothDeviceControl w && w.Device == device))
						{
							Children.Add(new BluetoothDeviceControl(_window_context, device));
						}
					}

					// Add no device info.

					if (Children.None(v => v is BluetoothDeviceControl))
					{
						Children.Add(new BluetoothNoDevicesFoundControl(_window_context, show_all_devices ? "#bluetooth no supported or unsupported devices found".Translate() : "#bluetooth no supported devices found".Translate()));
					}

					// Update all devices.

					foreach (var child in Children.ToArray().OfType<BluetoothDeviceControl>())
					{
						child.UpdateIfNecessary();
					}

					// Cleared only after the main thread pass, so a rebuild asked for during it
					// may be lost.
					_rebuild_list = false;
				});
			}
		}

		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			var total_height = 0d;
			foreach (var child in Children)
			{
				if (child is BluetoothDeviceControl ||
					child is BluetoothNoDevicesFoundControl)
				{
					// Spacing of 10 goes only between rows, never above the first.
					if (total_height != 0)
					{
						total_height += 10;	// Row spacing.
					}

					var child_height = child.HeightRequest;
					child.Layout
					(
						bounds: new Rectangle
						(
							x: x,
							y: y + total_height,
							width: width,
							height: child_height
						)
					);
					total_height += child_height;
				}
			}
		}
		protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
		{
			var total_height = 0d;
			foreach (var child in Children)
			{
				// Device rows and the "no devices" message are measured, matching the layout.
				if (child is BluetoothDeviceControl ||
					child is BluetoothNoDevicesFoundControl)
				{
					if (total_height != 0)
					{
						total_height += 10;	// Row spacing.
					}

					var child_height = child.HeightRequest;
					total_height += child_height;
				}
			}

			var width = 500d;
			var height = total_height;

			return new SizeRequest
			(
				request: new Size
				(
					width: width,
					height: height
				)
			);
		}
	}
}
