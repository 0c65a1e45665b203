/*
 * Shows a just-taken photo full-window with two buttons and, when the options enable it, a comment
 * box. The constructor builds the whole layout from the photo bytes and options. It also registers
 * lifecycle handlers that lock the screen to portrait while the dialog is shown and, in auto mode,
 * press OK on their own. Cancel closes this dialog and opens a new camera dialog with the same
 * options and command, so the user can retake the photo.
 */
namespace ALVITIA.Framework
{
	using System;
	using System.Threading.Tasks;
	using System.IO;
	using ALVITIA.Forms;
	using ALVITIA.Standard;
	using Xamarin.Forms;


	public partial class PhotoReviewDialog : DialogControl, IPermissionsDisable
	{
		/// <summary>
		/// Static, so it is shared by every instance. It rises in WhenAppearing and falls in
		/// WhenDisappearing, counting dialogs currently between those two steps.
		/// </summary>
		public static int InstanceCount;

		private readonly PhotoTakenEventArgs _photo_taken_args;
		private readonly PhotoTakeOptions _options;

		private readonly CachedImageControl _image;
		private readonly TextEditMultilineControl _textedit_comment;
		private readonly IconButton _button_photo_ok;
		private readonly IconButton _button_photo_cancel;

		/// <summary>
		/// Handed unchanged to the camera dialog that cancel opens, so a retaken photo reaches the
		/// same handler.
		/// </summary>
		public AsyncCommand<PhotoTakenEventArgs> PhotoTakenCommand;

		//========
		public PhotoReviewDialog(IWindowContext window_context, PhotoTakenEventArgs photo_taken_args, PhotoTakeOptions options) : base(window_context, "#take photo")
		{
			// Reserves DebugTextControl.DefaultHeight of bottom space while the debug text control
			// is visible; otherwise the margin is zero.
			this.DialogMargin = (DebugTextControl.Get(_window_context).IsVisible)?(new Thickness(0, 0, 0, DebugTextControl.DefaultHeight)):(0);

			_photo_taken_args = photo_taken_args;
			_options = options;

			var bounds = window_context.GetWindowBounds();
			// Both downsample bounds use the window's longer side, e.g. 1080x1920 gives 1920 for
			// each, so rotating the image later does not leave it undersampled. The stream factory
			// wraps the same byte array in a new MemoryStream on each call.
			_image = new CachedImageControl(window_context)
			{
				DownsampleWidth = Math.Max(bounds.Width, bounds.Height),
				DownsampleHeight = Math.Max(bounds.Width, bounds.Height),
				BitmapOptimizations = false,
				Aspect = Aspect.AspectFit,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Resource = new StreamImageResource(() => new MemoryStream(photo_taken_args.Bytes)),
			};

			Appeared.Add(1000, () =>
			{
				// Counter-rotates by the reported angle, so 90 degrees becomes -90.
				_image.Rotation = -photo_taken_args.RotationDegrees;
			});

			//========
			_textedit_comment = new TextEditMultilineControl(window_context)
			{
				Placeholder = "#comment",
			};

			//========
			var RowHeightTextEdit = (options.EnableTextEditComment ? 150 : 0);
			// Row 0 takes the remaining height for the image, row 1 is 150 high only when comments
			// are enabled, and row 2 holds the 60-high buttons in two equal columns.
			var grid = new Grid
			{
				Margin = new Thickness(10, 10, 10, 10),
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				RowSpacing = 0,
				ColumnSpacing = 0,
				RowDefinitions =
				{
					new RowDefinition 
					{
						Height = GridLength.Star,
					},
					new RowDefinition 
					{
						Height = new GridLength(RowHeightTextEdit),
					},
					new RowDefinition 
					{
						Height = new GridLength(60),
					},
				},
				ColumnDefinitions =
				{
					new ColumnDefinition 
					{
						Width = GridLength.Star,
					},
					new ColumnDefinition 
					{
						Width = GridLength.Star,
					},
				},
			};

			//========
			Grid.SetColumn(_image, 0);
			Grid.SetRow(_image, 0);
			// The image spans both columns; the buttons below each take one.
			Grid.SetColumnSpan(_image, 2);
			Grid.SetRowSpan(_image, 1);
			grid.Children.Add(_image);

			//========
			if (options.EnableTextEditComment)
			{
				Grid.SetColumn(_textedit_comment, 0);
				Grid.SetRow(_textedit_comment, 1);
				Grid.SetColumnSpan(_textedit_comment, 2);
				Grid.SetRowSpan(_textedit_comment, 1);
				grid.Children.Add(_textedit_comment);
			}

			//========
			_button_photo_ok = new IconButton(window_context, true)
			{
				Opacity = 0.6,
				ClickedCommand = new AsyncCommand(_handlePhotoOkAsync),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				SizeRequest = 42,
				HeightRequest = 60,
				BackgroundColorNormal = Color.Black,
				FontIcon = AssetsSyvonex.FONT_ICON_CHECK_WHITE,
			};

			// OK sits in the right column and cancel, below, in the left.
			Grid.SetColumn(_button_photo_ok, 1); ;
			Grid.SetRow(_button_photo_ok, 2);
			Grid.SetColumnSpan(_button_photo_ok, 1);
			Grid.SetRowSpan(_button_photo_ok, 1);
			grid.Children.Add(_button_photo_ok);


			//========
			_button_photo_cancel = new IconButton(window_context, true)
			{
				Opacity = 0.6,
				ClickedCommand = new Command(_handlePhotoCancel),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				SizeRequest = 42,
				HeightRequest = 60,
				BackgroundColorNormal = Color.Black,
				FontIcon = AssetsSyvonex.FONT_ICON_CLOSE_WHITE,
			};

			Grid.SetColumn(_button_photo_cancel, 0); ;
			Grid.SetRow(_button_photo_cancel, 2);
			Grid.SetColumnSpan(_button_photo_cancel, 1);
			Grid.SetRowSpan(_button_photo_cancel, 1);
			grid.Children.Add(_button_photo_cancel);


			//=======
			Content = grid;

			//=======
			if (options.AutoTakePicture)
			{
				// In auto mode this waits 2 seconds after appearing and then runs the OK handler
				// as if pressed. The task is forgotten, so the Appeared handler does not wait for
				// it.
				Appeared.Add(9999, () =>
				{
					Tasks.Forget(MainThread.Of(_wrapper).InvokeOnMainThreadAsync(async () =>
					{
						await Task.Delay(2000);
						await _handlePhotoOkAsync();
					}));
				});
			}

			// The push here and the pull on Disappeared use the same orientation, keeping the lock
			// stack balanced.
			Appearing.Add(-99999, () =>
			{
				_window_context.PushLockedScreenOrientation(DeviceOrientation.Portrait);
			});

			Disappeared.Add(99999, () =>
			{
				_window_context.PullLockedScreenOrientation(DeviceOrientation.Portrait);
			});
		}

		private void _handlePhotoCancel()
		{
			try
			{
				var camera_screen = new CameraDialog(_window_context, _options)
				{
					PhotoTakenCommand = PhotoTakenCommand,
				};

				// This dialog is closed before the camera dialog is opened.
				CloseDialog();
				_window_context.GetNavigation().OpenDialog(camera_screen);
			}
			catch (Exception exception)
			{
				// Any failure is logged and shown in a message box, so the dialog does not throw
				// from the button.
				Log.Fatal(exception);
				Dialogs.OpenMessageBox(_window_context, exception);
			}
		}

		protected override void WhenAppearing()
		{
			base.WhenAppearing();
			Log.Debug("WhenAppearing");
			InstanceCount++;
		}

		protected override void WhenAppeared()
		{
			base.WhenAppeared();
		}

		protected override void WhenDisappearing()
		{
			// The count falls before the base handler runs, mirroring the increment in
			// WhenAppearing, which comes after its base call.
			InstanceCount--;
			base.WhenDisappearing();
		}
	}
}
