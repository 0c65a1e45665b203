/*
 * Shows a small toolbar indicator made of five icon buttons, one each for upload, download,
 * network error, disk waits and computing, laid out in a three-by-two grid. The constructor sizes
 * the control from the toolbar height, builds the buttons hidden and subscribes to the device
 * activity state service. Each state change is handled on the main thread: every icon is shown
 * when any entry on the reported stack carries its flag, and the whole control is shown only while
 * at least one icon is. The Transparency and BackgroundColorNormal setters push one value to all
 * five buttons.
 */
using System.Collections.Immutable;
using System.Linq;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Standard;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
	public sealed class DeviceActivityIcon : Layout<IconButton>
	{
		/// <summary>
		/// Kept alongside the wrapper; the buttons receive the context directly, while the wrapper
		/// is used to reach the main thread.
		/// </summary>
		private readonly IWindowContext _window_context;
		private readonly Wrapper _wrapper;

		/// <summary>
		/// Copied from the constructor argument; the icons read the argument directly, so changing
		/// this field later does not change the icons.
		/// </summary>
		public bool _use_white_icons;
		public readonly IconButton IconNetworkUp, IconNetworkDown, IconNetworkError;
		public readonly IconButton IconDisk;
		public readonly IconButton IconCompute;

		public DeviceActivityIcon(IWindowContext window_context, bool use_white_icons)
		{
			_window_context = window_context;
			_wrapper = window_context.Wrapper;
			_use_white_icons = use_white_icons;

			// The integer halving gives 10 extra points off phones. For example, with a toolbar
			// height of 40 on a tablet, the control asks for 40 * 1.5 + 10 = 70 by 40 + 10 = 50.
			int width_request_offset = (Device.Idiom == TargetIdiom.Phone) ? 0 : 20;
			WidthRequest = AppStyle.ToolbarHeight * 1.5 + width_request_offset / 2;
			HeightRequest = AppStyle.ToolbarHeight + width_request_offset / 2;

			// Each button takes a third of the control width, matching the three columns used in
			// LayoutChildren; the light or dark green glyph follows use_white_icons.
			IconNetworkUp = new IconButton(window_context, true)
			{
				FontIcon = use_white_icons ? AssetsSyvonex.FONT_ICON_ARROW_UPWARD_LIGHTGREEN : AssetsSyvonex.FONT_ICON_ARROW_UPWARD_DARKGREEN,
				SizeRequest = AppStyle.ToolbarHeight / 2,
				WidthRequest = WidthRequest / 3,
				BackgroundColorNormal = AppStyle.ToolbarBackgroundColor,
				FontSize = AppStyle.ToolbarHeight / 2 * 0.7,
			};
			IconNetworkDown = new IconButton(window_context, true)
			{
				FontIcon = use_white_icons ? AssetsSyvonex.FONT_ICON_ARROW_DOWNWARD_LIGHTGREEN : AssetsSyvonex.FONT_ICON_ARROW_DOWNWARD_DARKGREEN,
				SizeRequest = AppStyle.ToolbarHeight / 2,
				WidthRequest = WidthRequest / 3,
				BackgroundColorNormal = AppStyle.ToolbarBackgroundColor,
				FontSize = AppStyle.ToolbarHeight / 2 * 0.7,
			};
			IconNetworkError = new IconButton(window_context, true)
			{
				FontIcon = use_white_icons ? AssetsSyvonex.FONT_ICON_SWAP_VERT_LIGHTGREEN : AssetsSyvonex.FONT_ICON_SWAP_VERT_DARKGREEN,
				SizeRequest = AppStyle.ToolbarHeight / 2,
				WidthRequest = WidthRequest / 3,
				BackgroundColorNormal = AppStyle.ToolbarBackgroundColor,
				FontSize = AppStyle.ToolbarHeight / 2 * 0.7,
			};
			IconDisk = new IconButton(window_context, true)
			{
				FontIcon = use_white_icons ? AssetsSyvonex.FONT_ICON_SD_STORAGE_LIGHTGREEN : AssetsSyvonex.FONT_ICON_SD_STORAGE_DARKGREEN,
				SizeRequest = AppStyle.ToolbarHeight / 2,
				WidthRequest = WidthRequest / 3,
				BackgroundColorNormal = AppStyle.ToolbarBackgroundColor,
				FontSize = AppStyle.ToolbarHeight / 2 * 0.7,
			};
			IconCompute = new IconButton(window_context, true)
			{
				FontIcon = use_white_icons ? AssetsSyvonex.FONT_ICON_FITNESS_CENTER_LIGHTGREEN : AssetsSyvonex.FONT_ICON_FITNESS_CENTER_DARKGREEN,
				SizeRequest = AppStyle.ToolbarHeight / 2,
				WidthRequest = WidthRequest / 3,
				BackgroundColorNormal = AppStyle.ToolbarBackgroundColor,
				FontSize = AppStyle.ToolbarHeight / 2 * 0.7,
			};

			// The handler is attached only when the registered service is the concrete
			// DeviceActivityStateService; otherwise no events arrive and every icon stays hidden.
			if (window_context.Wrapper.Get<ALVITIA.Standard.Services.IDeviceActivityStateService>() is DeviceActivityStateService deviceActivityStateService)
				deviceActivityStateService.StateChanged += OnStateChanged;

			// All icons start hidden until the first state change reports activity.
			DeclarationScope.IsVisible[IconNetworkUp] = false;
			DeclarationScope.IsVisible[IconNetworkDown] = false;
			DeclarationScope.IsVisible[IconNetworkError] = false;
			DeclarationScope.IsVisible[IconDisk] = false;
			DeclarationScope.IsVisible[IconCompute] = false;

			Children.Add(IconNetworkUp);
			Children.Add(IconNetworkDown);
			Children.Add(IconNetworkError);
			Children.Add(IconDisk);
			Children.Add(IconCompute);
		}

		public ControlTransparency Transparency
		{
			set
			{
				IconNetworkUp.Transparency = IconNetworkDown.Transparency = IconNetworkError.Transparency = IconDisk.Transparency = IconCompute.Transparency = value;
			}
		}

		public Color BackgroundColorNormal
		{
			set
			{
				BackgroundColor = IconNetworkUp.BackgroundColorNormal = IconNetworkDown.BackgroundColorNormal = IconNetworkError.BackgroundColorNormal = IconDisk.BackgroundColorNormal = IconCompute.BackgroundColorNormal = value;
			}
		}

		/// <summary>
		/// Raised by the state service, possibly off the UI thread, so the stack is captured first
		/// and the visibility updates are posted to the main thread.
		/// </summary>
		private void OnStateChanged(object sender, DeviceActivityStateChangedEventArgs e)
		{
			var entries = e.Stack;

			MainThread.Of(_wrapper).BeginInvokeOnMainThread(() =>
			{
				var hasUp = entries.Any(se => se.State.IsAny(DeviceActivityState.NetworkUp));
				var hasDown = entries.Any(se => se.State.IsAny(DeviceActivityState.NetworkDown));
				var hasNetworkError = entries.Any(se => se.State.IsAny(DeviceActivityState.NetworkError));
				var hasDisk = entries.Any(se => se.State.IsAny(DeviceActivityState.DiskWaiting));
				var hasDiskAsync = entries.Any(se => se.State.IsAny(DeviceActivityState.DiskWaitingAsync));
				var hasCompute = entries.Any(se => se.State.IsAny(DeviceActivityState.Computing));
				DeclarationScope.IsVisible[IconNetworkUp] = hasUp;
				DeclarationScope.IsVisible[IconNetworkDown] = hasDown;
				DeclarationScope.IsVisible[IconNetworkError] = hasNetworkError;
				// Both synchronous and asynchronous disk waits share the one disk icon.
				DeclarationScope.IsVisible[IconDisk] = hasDisk || hasDiskAsync;
				DeclarationScope.IsVisible[IconCompute] = hasCompute;
				// The control itself is hidden when no flag is present on any stack entry, and it
				// reappears as soon as one is.
				DeclarationScope.IsVisible[this] = hasUp || hasDown || hasNetworkError || hasDisk || hasDiskAsync || hasCompute;
			});
		}

		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			// A margin of a tenth of the height is taken from every side. With 70 by 50 the margin
			// is 5, leaving 60 by 40, so each cell is 20 by 20.
			double rand = height / 10;
			x += rand;
			y += rand;
			width -= rand * 2;
			height -= rand * 2;

			IconNetworkUp.Layout(new Rectangle(x, y, width / 3, height / 2));
			IconNetworkDown.Layout(new Rectangle(x + width / 3, y, width / 3, height / 2));
			IconNetworkError.Layout(new Rectangle(x + (2 * width / 3), y, width / 3, height / 2));
			// The second row holds disk and compute; its third cell is left empty.
			IconDisk.Layout(new Rectangle(x, y + height / 2, width / 3, height / 2));
			IconCompute.Layout(new Rectangle(x + width / 3, y + height / 2, width / 3, height / 2));
		}

		/// <summary>
		/// Always reports the fixed size set in the constructor, whatever constraints the parent
		/// passes.
		/// </summary>
		protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
		{
			return new SizeRequest(new Size(WidthRequest, HeightRequest));
		}
	}
}
