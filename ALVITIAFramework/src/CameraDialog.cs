/*
 * Shows a landscape camera dialog with a live preview, a torch button, a switch-camera button and
 * a take-photo button laid out in a three-by-three grid. When the camera reports a photo, the
 * dialog either opens a review dialog that inherits PhotoTakenCommand, or closes itself and runs
 * that command directly. Torch state is kept in the settings store, so it carries across dialogs,
 * while the camera position lives only in this instance. Appearing and disappearing hooks start
 * and stop the preview, count live dialogs and push and pull a landscape orientation lock.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using ALVITIA.Framework;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Logging;
using ALVITIA.Standard;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
	public class CameraDialog : DialogControl, IPermissionsDisable
	{
		/// <summary>
		/// Static and shared by every dialog: incremented in WhenAppearing and decremented in
		/// WhenDisappearing, with no locking.
		/// </summary>
		public static int 			InstanceCount;
		
		private readonly CameraControl			_camera;
		private readonly IconButton	_button_toggle_torch;
		private readonly IconButton	_button_switch_camera;
		private readonly IconButton	_button_take_photo;
		
		/// <summary>
		/// Read when a photo arrives, not at construction, so it may be assigned after the
		/// constructor has run.
		/// </summary>
		public AsyncCommand<PhotoTakenEventArgs>			PhotoTakenCommand;

		public CameraDialog(IWindowContext window_context, PhotoTakeOptions options)
			:base(window_context, "#take photo")
		{
			// Reserves a bottom strip of the debug text control's height while that control is
			// visible.
			DialogMargin = DebugTextControl.Get(_window_context).IsVisible == true ? new Thickness(0, 0, 0, DebugTextControl.DefaultHeight) : default(Thickness);
			_camera = new CameraControl(window_context) { PhotoTakenCommand = new AsyncCommand<PhotoTakenEventArgs>(async e =>
			{
				await MainThread.Of(_wrapper).InvokeOnMainThreadAsync(async () =>
				{
					// The per-call option wins over the stored setting; review only happens when
					// the result is exactly false, so null from both sources skips the review.
					bool? review_disabled = options.OverrideReviewDialogDisabled ?? this._wrapper.Settings().Get(FrameworkSettings.CameraReviewDisabled);
					if (review_disabled == false)
					{
					var	review_dialog = new PhotoReviewDialog(window_context, e, options) { PhotoTakenCommand = PhotoTakenCommand };
						_window_context.GetNavigation().OpenDialog(review_dialog);
						this.CloseDialog();
					}
					else
					{
						// Captured before the dialog closes; the command is awaited only after
						// closing.
						var photo_taken_command = PhotoTakenCommand;
						this.CloseDialog();
						if (photo_taken_command != null)
							await photo_taken_command.ExecuteAsync(e);
					}
				});
			})};
			Size window_size = window_context.GetWindowBounds().Size;
			double window_larger_size = Math.Max(window_size.Width, window_size.Height);
			double window_smaller_size = Math.Min(window_size.Width, window_size.Height);
			// If the setting is missing it is created as 4/3, written with the invariant culture
			// so it parses back the same everywhere.
			double sensor_aspect = this._wrapper.Settings().GetOrEnsureExists(FrameworkSettings.CameraSensorAspectRatio, () => (4.0 / 3.0).ToString(CultureInfo.InvariantCulture)).Value.ToDouble();
			// Example: a 1280x720 window with a 4/3 sensor gives 1280 - 720*1.333 = 320, so
			// need_space_alert is true and button_height clamps to 200.
			double free_space = window_larger_size - (window_smaller_size * sensor_aspect);
			bool need_space_alert = free_space > 20.0 && free_space < 350.0;
			double button_height = free_space.Clamp(60, 200);
			Log.Debug(string.Format("window_larger_size = {0}, window_smaller_size = {1}, sensor_aspect = {2}, free_space = {3}, button_height = {4}", window_larger_size, window_smaller_size, sensor_aspect, free_space, button_height));
			Grid grid = new Grid
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				RowSpacing = 0,
				ColumnSpacing = 0,
				RowDefinitions =
				{
					new RowDefinition() { Height = 60 },
					new RowDefinition() { Height = GridLength.Star },
					new RowDefinition() { Height = button_height },
				},
				ColumnDefinitions =
				{	
					new ColumnDefinition() { Width = 60 },
					new ColumnDefinition() { Width = GridLength.Star },
					new ColumnDefinition() { Width = 60 }
				}
			};
			Grid.SetColumn(_camera, 0);
			Grid.SetRow(_camera, 0);
			Grid.SetColumnSpan(_camera, 3);
			// With room to spare the preview stops above the button row; otherwise it fills all
			// three rows and the take-photo button overlays it at 0.6 opacity.
			Grid.SetRowSpan(_camera, need_space_alert == true ? 2 : 3);
			grid.Children.Add(_camera);
			_button_toggle_torch = new IconButton(window_context, true)
			{
				Opacity = 0.6,
				ClickedCommand = new Command(_handleToggleTorch),
				HorizontalOptions = LayoutOptions.End,
				SizeRequest = 42,
				HeightRequest = 60,
				WidthRequest = 60,
				BackgroundColorNormal = Color.Black
			};
			Grid.SetColumn(_button_toggle_torch, 2);
			Grid.SetRow(_button_toggle_torch, 0);
			Grid.SetColumnSpan(_button_toggle_torch, 1);
			Grid.SetRowSpan(_button_toggle_torch, 1);
			grid.Children.Add(_button_toggle_torch);
			_button_switch_camera = new IconButton(window_context, true)
			{
				Opacity = 0.6,
				ClickedCommand = new Command(_handleSwitchCamera),
				HorizontalOptions = LayoutOptions.Start,
				SizeRequest = 42,
				HeightRequest = 60,
				WidthRequest = 60,
				BackgroundColorNormal = Color.Black,
				FontIcon = AssetsSyvonex.FONT_ICON_SWITCH_CAMERA_WHITE
			};
			Grid.SetColumn(_button_switch_camera, 0);
			Grid.SetRow(_button_switch_camera, 0);
			Grid.SetColumnSpan(_button_switch_camera, 1);
			Grid.SetRowSpan(_button_switch_camera, 1);
			grid.Children.Add(_button_switch_camera);
			_button_take_photo = new IconButton(window_context, true)
			{
				Opacity = need_space_alert == true ? 1.0 : 0.6,
				FontIcon = AssetsSyvonex.FONT_ICON_PHOTO_CAMERA_WHITE,
				ClickedCommand = new Command(_handleTakePhoto),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				SizeRequest = 42,
				HeightRequest = 60,
				BackgroundColorNormal = Color.Black
			};
			Grid.SetColumn(_button_take_photo, 0);
			Grid.SetRow(_button_take_photo, 2);
			Grid.SetColumnSpan(_button_take_photo, 3);
			Grid.SetRowSpan(_button_take_photo, 1);
			grid.Children.Add(_button_take_photo);
			// Sets the initial torch icon from the stored state before the grid is shown.
			_updateToggleTorchButton();
			Content = grid;
			if (options.AutoTakePicture == true)
			{
				// Auto capture waits three seconds off the UI thread after the dialog has
				// appeared, then marshals the shot back to the main thread.
				Appeared.Add(9999, () =>
				{
					Task.Run(async () =>
					{
						await Task.Delay(3000);
						Device.BeginInvokeOnMainThread(_handleTakePhoto);
					});
				});
			}
			// The landscape lock pushed here is pulled in Disappeared; the two must stay paired or
			// the lock leaks.
			Appearing.Add(-99999, () =>
			{
				_window_context.PushLockedScreenOrientation(DeviceOrientation.Landscape);
			});
			Disappeared.Add(99999, () =>
			{
				_window_context.PullLockedScreenOrientation(DeviceOrientation.Landscape);
			});
		}
		
		/// <summary>
		/// A state outside these three cases leaves the current icon untouched.
		/// </summary>
		private void _updateToggleTorchButton()
		{
			switch (TorchState)
			{
				case CameraTorchState.Auto:
					_button_toggle_torch.FontIcon = AssetsSyvonex.FONT_ICON_FLASH_AUTO_WHITE;
					break;
				case CameraTorchState.Off:
					_button_toggle_torch.FontIcon = AssetsSyvonex.FONT_ICON_FLASH_OFF_WHITE;
					break;
				case CameraTorchState.On:
					_button_toggle_torch.FontIcon = AssetsSyvonex.FONT_ICON_FLASH_ON_WHITE;
					break;
			}
		}
		private CameraTorchState TorchState
		{
			get
			{
				CameraTorchState result;
				// A missing or unparsable stored string falls back to Auto.
				return Enum.TryParse((string)this._wrapper.Settings().Get(FrameworkSettings.CameraTorchState), out result) == true ? result : CameraTorchState.Auto;
			}
			set
			{
				this._wrapper.Settings().Set(FrameworkSettings.CameraTorchState, (SettingsValue)value.ToString());
			}
		}
		/// <summary>
		/// Starts at the enum's default value for every new dialog because it is never persisted.
		/// </summary>
		private CameraPosition CameraPosition { get; set; }

		private void _handleTakePhoto()
		{
			// Disables the button so a capture cannot be started twice; it is re-enabled here only
			// if TakePhoto throws.
			DeclarationScope.IsEnabled[_button_take_photo] = false;
			try
			{
				_camera.TakePhoto();
			}
			catch (Exception e)
			{
				DeclarationScope.IsEnabled[_button_take_photo] = true;
				Log.Fatal(e);
				Dialogs.OpenMessageBox(_window_context, e);
			}
		}
		private void _handleToggleTorch()
		{
			try
			{
				// Cycles Auto to Off to On and back to Auto, storing through the setter, then the
				// icon and camera read the stored value again.
				switch (TorchState)
				{
					case CameraTorchState.Auto:
						TorchState = CameraTorchState.Off;
						break;
					case CameraTorchState.Off:
						TorchState = CameraTorchState.On;
						break;
					case CameraTorchState.On:
						TorchState = CameraTorchState.Auto;
						break;
				}
				_updateToggleTorchButton();
				_camera.SetTorch(TorchState);
			}
			catch (Exception ex)
			{
				Log.Fatal(ex);
				Dialogs.OpenMessageBox(_window_context, ex);
			}
		}
		private void _handleSwitchCamera()
		{
			try
			{
				// Flips between Rear and Front; any other value is passed to SwitchCamera
				// unchanged.
				switch (CameraPosition)
				{
					case CameraPosition.Rear:
						CameraPosition = CameraPosition.Front;
						break;
					case CameraPosition.Front:
						CameraPosition = CameraPosition.Rear;
						break;
				}
				_camera.SwitchCamera(CameraPosition);
			}
			catch (Exception ex)
			{
				Log.Fatal(ex);
				Dialogs.OpenMessageBox(_window_context, ex);
			}
		}
		protected override void WhenAppearing()
		{
			base.WhenAppearing();
			Log.Debug("WhenAppearing");
			InstanceCount++;
			// Queued onto the main thread; the torch is applied after recording starts so the
			// stored state reaches the running camera.
			Device.BeginInvokeOnMainThread(() =>
			{
				_camera.StartRecordingInRenderer();
				_camera.SetTorch(TorchState);
			});
		}
		protected override void WhenAppeared()
		{
			base.WhenAppeared();
		}
		protected override void WhenDisappearing()
		{
			// Stops the preview before the base class handles disappearing.
			_camera.StopRecordingInRenderer();
			InstanceCount--;
			base.WhenDisappearing();
		}
	}
}
