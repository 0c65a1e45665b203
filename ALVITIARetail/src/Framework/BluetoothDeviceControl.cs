/*
 * Renders one Bluetooth device as a tappable card: a product image on the left, a status icon on
 * the right, and title, name, address and status text between them. Nothing is filled in at
 * construction. A caller must call UpdateIfNecessary, which snapshots four device properties and
 * redraws only when one of them differs from the last snapshot. Child positions come from
 * InternalLayoutChildren, which is handed to the DelegateLayout as its layout callback. A tap asks
 * the user to confirm a connection for bonded or network devices, or to open a setup page for
 * devices with a non-generic definition.
 */
namespace ALVITIA.Framework
{
	using System;
	using System.ComponentModel;
	using ALVITIA.AppFramework;
	using ALVITIA.Exchange;
	using ALVITIA.Forms;
	using FFImageLoading.Forms;
	using Xamarin.Forms;

	public sealed class BluetoothDeviceControl : FrameControl
	{
		private readonly BluetoothDevice _device;
		private readonly DelegateLayout _layout;
		private readonly CachedImageControl _device_image;
		private readonly IconControl _icon_status;
		private readonly TextControl _text_title;
		private readonly TextControl _text_status;
		private readonly TextControl _text_name;
		private readonly TextControl _text_address;

		/// <summary>
		/// These four fields are the last snapshot taken by UpdateIfNecessary. Because
		/// _device_definition starts null, the first call that sees a non-null definition always
		/// redraws.
		/// </summary>
		private BluetoothBondState _bond_state;
		private BluetoothLogicalConnectionState _logical_connection_state;
		private BluetoothDiscoveredState _discovered_state;
		private BluetoothDeviceDefinition _device_definition;

		public BluetoothDevice Device => _device;

		public BluetoothDeviceControl(IWindowContext window_context, BluetoothDevice device) : base(window_context)
		{
			_device = device;

			BorderColorType = FrameBorderColorType.Primary;
			// OnMeasure returns this value as the requested height, so changing it resizes the
			// whole row.
			HeightRequest = 80;
			Padding = new Thickness(0, 10, 10, 10);
			BorderColor = Color.FromHex("#969696");
			BackgroundColor = Color.White;

			_device_image = new CachedImageControl(window_context)
			{
				Aspect = Xamarin.Forms.Aspect.AspectFit,
				DownsampleToViewSize = true,
				RetryCount = 0,
				RetryDelay = 250,
				BitmapOptimizations = false,
				ErrorPlaceholderResource = AssetsSyvonex.IMAGE_MISSING,
				LoadingPlaceholderResource = AssetsSyvonex.IMAGE_MISSING,
			};

			_icon_status = new IconControl(window_context)
			{
				SizeRequest = 80,
				FontSize = 48,
			};

			_text_title = new TextControl(window_context)
			{
				FontSize = AppStyle.DefaultFontSize + 2,
				FontAttributes = FontAttributes.None,
				TextColorNormal = Color.FromHex("#000000"),
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Start,
			};

			_text_name = new TextControl(window_context)
			{
				FontSize = AppStyle.DefaultFontSize - 2,
				FontAttributes = FontAttributes.None,
				TextColorNormal = Color.FromHex("#7d7d7d"),
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Start,
			};

			_text_status = new TextControl(window_context)
			{
				FontSize = AppStyle.DefaultFontSize - 2,
				FontAttributes = FontAttributes.None,
				TextColorNormal = Color.FromHex("#7d7d7d"),
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.End,
			};

			_text_address = new TextControl(window_context)
			{
				FontSize = AppStyle.DefaultFontSize - 2,
				FontAttributes = FontAttributes.None,
				TextColorNormal = Color.FromHex("#7d7d7d"),
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Start,
			};

			// InputTransparent keeps the children from taking touches, so a tap anywhere on the
			// card reaches the frame's TapGestureRecognizer.
			_layout = new DelegateLayout(window_context, InternalLayoutChildren)
			{
				InputTransparent = true,
			};
			_layout.Children.Add(_device_image);
			_layout.Children.Add(_icon_status);
			_layout.Children.Add(_text_title);
			_layout.Children.Add(_text_name);
			_layout.Children.Add(_text_status);
			_layout.Children.Add(_text_address);

			Content = _layout;
			// The branches are exclusive. Bonded or network devices get the connect prompt. Other
			// devices get the setup prompt only if their definition is non-null and not generic.
			// Any other tap does nothing.
			GestureRecognizers.Add(new TapGestureRecognizer()
			{
				Command = new Xamarin.Forms.Command(() =>
				{
					// Connect bluetooth device.

					if (_device.BondState == BluetoothBondState.Bonded ||
						_device.Api == BluetoothDeviceApi.Network)
					{
						var parameters = new ConfirmDialogParameters(window_context)
						{
							Title = "#bluetooth connection",
							Message = "#bluetooth do you want to connect now".Translate().Replace("{DEVICE_TITLE}", $"'{_device.GetTitleForUser()}'"),
							ButtonConfirm = "#yes",
							ButtonCancel = "#no",
							HandleResult = res =>
							{
								if (res)
								{
									// Confirming only sets ConnectionAttemptNextIsRequestedByUser
									// inside TrackStateChange; this control opens no connection
									// itself.
									_device.TrackStateChange(d =>
									{
										d.ConnectionAttemptNextIsRequestedByUser = true;
									});
								}
							}
						};
						Dialogs.OpenConfirmDialog(parameters);
					}

					// Start setup.

					else if (_device.Definition is BluetoothDeviceDefinition definition && !definition.IsGeneric)
					{
						var parameters = new ConfirmDialogParameters(window_context)
						{
							Title = "#bluetooth setup",
							Message = "#bluetooth do you want to setup now".Translate().Replace("{DEVICE_TITLE}", $"'{_device.GetTitleForUser()}'"),
							ButtonConfirm = "#yes",
							ButtonCancel = "#no",
							HandleResult = res =>
							{
								if (res)
								{
									// The definition is read again when the answer arrives, with a
									// null check, because it may have changed while the dialog was
									// open. Nothing happens unless CreateSetupPage returns a
									// BasePageControl.
									if (_device.Definition?.CreateSetupPage(_window_context) is BasePageControl page)
									{
										// Close nearest dialog.

										_closeNearestDialog();

										// Navigate to setup page.

										_window_context.GetNavigation().NavigateTo(page);
									}
								}
							}
						};
						Dialogs.OpenConfirmDialog(parameters);
					}
				})
			});
		}

		/// <summary>
		/// Walks up the Parent chain and closes only the first DialogControl found whose
		/// IsDialogOpen is true. If there is none, nothing happens.
		/// </summary>
		private void _closeNearestDialog()
		{
			for (var c = this.Parent; c != null; c = c.Parent)
			{
				if (c is DialogControl dialog && dialog.IsDialogOpen)
				{
					dialog.CloseDialog();
					return;
				}
			}
		}

		protected override void OnParentSet()
		{
			base.OnParentSet();
		}

		public void UpdateIfNecessary()
		{
			// Skip all operations if nothing changed.

			var bond_state = _device.BondState;
			var logical_connection_state = _device.LogicalConnectionState;
			var discovered_state = _device.DiscoveredState;
			var device_definition = _device.Definition;
			// The definition is compared by reference, so swapping in a different definition
			// object triggers a redraw even if its content is the same.
			if (_bond_state != bond_state ||
				_logical_connection_state != logical_connection_state ||
				_discovered_state != discovered_state ||
				_device_definition != device_definition)
			{
				_bond_state = bond_state;
				_logical_connection_state = logical_connection_state;
				_discovered_state = discovered_state;
				_device_definition = device_definition;

				_update();
			}
		}

		/// <summary>
		/// Returns early while there is no definition, which leaves earlier texts and icon in
		/// place. The icon checks connection first, then bond, then discovery, so a bonded and
		/// connected device shows the green icon. A found device whose definition is
		/// IHardwareBarcodeScanner gets the orange star instead of grey.
		/// </summary>
		private void _update()
		{
			// At first we need to determine some information and can not do this
			// on creation, because some services are not running 

			if (_device_definition == null) return;

			// Device image.

			if (_device_image.Resource == null)
			{
				// The image is set only while Resource is still null, so a later definition change
				// does not replace it.
				_device_image.Resource = _device_definition.ProductImage;
			}

			// Device icon.

			var icon = _device switch
			{
				{ LogicalConnectionState: BluetoothLogicalConnectionState.Connected } => AssetsSyvonex.FONT_ICON_WIFI_GREEN,
				{ BondState: BluetoothBondState.Bonded, } => AssetsSyvonex.FONT_ICON_LINK_BLUE,
				{ DiscoveredState: BluetoothDiscoveredState.Found } when _device_definition is IHardwareBarcodeScanner => AssetsSyvonex.FONT_ICON_WIFI_STAR_ORANGE,
				{ DiscoveredState: BluetoothDiscoveredState.Found } => AssetsSyvonex.FONT_ICON_WIFI_GREY,
				_ => AssetsSyvonex.FONT_ICON_WIFI_STRENGTH_1_ALERT_GREY,
			};

			// Device status.

			var status = _device switch
			{
				var d when d.BondState == BluetoothBondState.Bonded && d.LogicalConnectionState == BluetoothLogicalConnectionState.Connected => "#bluetooth device is bonded and connected",
				var d when d.BondState == BluetoothBondState.Bonded && d.LogicalConnectionState != BluetoothLogicalConnectionState.Connected => "#bluetooth device is bonded and disconnected",
				var d when d.BondState != BluetoothBondState.Bonded && (d.DiscoveredState == BluetoothDiscoveredState.Found || d.LogicalConnectionState == BluetoothLogicalConnectionState.Connected) => "#bluetooth device is unbonded and found",
				var d when d.BondState != BluetoothBondState.Bonded && d.DiscoveredState != BluetoothDiscoveredState.Found && d.LogicalConnectionState != BluetoothLogicalConnectionState.Connected => "#bluetooth device is unbonded and disconnected",
				_ => "",
			};

			// Extract device info.

			var d_icon = icon;
			// A generic definition has no useful title of its own, so the device Name is shown and
			// the title and name rows repeat.
			var d_title = _device_definition.IsGeneric ? _device.Name : _device_definition.Title;
			var d_name = _device.Name;
			var d_address = _device.Address;
			var d_status = status;

			// Assign device info.

			if (_icon_status.FontIcon != d_icon) _icon_status.FontIcon = d_icon;
			if (_text_title.Text != d_title) _text_title.Text = d_title;
			if (_text_name.Text != d_name) _text_name.Text = d_name;
			if (_text_status.Text != d_status) _text_status.Text = d_status;
			if (_text_address.Text != d_address) _text_address.Text = d_address;
		}

		/// <summary>
		/// Example with width 300 and height 60, the 80 row height minus the 10 top and bottom
		/// padding: the image is 60 by 60 at x, and the icon is 60 wide and 40 high at x+240. The
		/// title runs from x+70 with width 160 and height 20, and the name sits below it at y+20.
		/// Address and status share the bottom row at y+40, each 115 wide, starting at x+70 and
		/// x+185.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal void InternalLayoutChildren(double x, double y, double width, double height)
		{
			// Device image.

			var device_image_bounds = new Rectangle
			(
				x: x,
				y: y,
				width: height,
				height: height
			);
			// The image is always square, with its side equal to the available height.
			_device_image.Layout(device_image_bounds);

			// Device icon.

			var icon_status_bounds = new Rectangle
			(
				x: x + width - height,
				y: y,
				width: height,
				height: height - 20
			);
			// The icon is 20 shorter than the row, which leaves the bottom strip free for the
			// status text that extends under it.
			_icon_status.Layout(icon_status_bounds);

			// Device title.

			var title_bounds = new Rectangle
			(
				x: x + device_image_bounds.Width + 10,
				y: y,
				width: width - device_image_bounds.Width - 10 - icon_status_bounds.Width - 10,
				height: 20
			);
			_text_title.Layout(title_bounds);

			// Device name.

			var name_bounds = new Rectangle
			(
				x: x + device_image_bounds.Width + 10,
				y: y + 20,
				width: width - device_image_bounds.Width - 10 - icon_status_bounds.Width - 10,
				height: height - title_bounds.Height - 20
			);
			// The name gets whatever height remains after the title row and the bottom row, 20 in
			// the example above. It shrinks to zero or below if the height is 40 or less.
			_text_name.Layout(name_bounds);

			// Device status.

			var status_bounds = new Rectangle
			(
				x: x + device_image_bounds.Width + 10 + (width - device_image_bounds.Width - 10) / 2,
				y: y + height - 20,
				width: (width - device_image_bounds.Width - 10) / 2,
				height: 20
			);
			// The status starts halfway across the area to the right of the image and is
			// right-aligned, so it ends at the card's right edge below the icon.
			_text_status.Layout(status_bounds);

			// Device address.

			var address_bounds = new Rectangle
			(
				x: x + device_image_bounds.Width + 10,
				y: y + height - 20,
				width: (width - device_image_bounds.Width - 10) / 2,
				height: 20
			);
			_text_address.Layout(address_bounds);
		}

		/// <summary>
		/// Both constraints are ignored: the control always requests 1000 wide and HeightRequest
		/// high.
		/// </summary>
		protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
		{
			var width = 1000d;
			var height = HeightRequest;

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
