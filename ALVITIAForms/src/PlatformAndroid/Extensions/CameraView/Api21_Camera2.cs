/*
 * Drives an Android camera through the Camera2 API: it picks a device by facing, reads its JPEG
 * and preview sizes, opens it, and runs a capture session. That session feeds a preview surface, a
 * single-slot YUV frame reader and a single-slot JPEG reader. Start collects camera info, prepares
 * both readers and opens the device; the device callback then starts the session once the preview
 * is ready. TakePicture either captures at once or first locks focus, and a capture-result state
 * machine decides when exposure is settled enough to shoot. Camera callbacks run on a background
 * HandlerThread, while YUV frames are converted on one thread and handed to the frame callback on
 * another.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Hardware.Camera2;
using Android.Hardware.Camera2.Params;
using Android.Media;
using Android.OS;
using Android.Views;
using System.Collections.Immutable;
using System.Linq;
using Android.Runtime;
using ALVITIA;
using ALVITIA.Forms;
using ALVITIA.Logging;
using ALVITIA.Standard;
using ALVITIA.WidgetWrapper;
using ALVITIA.WidgetWrapper.Interfaces;
using Java.Lang;
using Java.Nio;
using Java.Util;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ALVITIA.WidgetWrapper.App.Interfaces;
using ALVITIA.WidgetWrapper.Generics;
using Math = System.Math;
using String = System.String;

namespace ALVITIA.PlatformAndroid.Extensions.CameraView
{
	/// <summary>
	/// Camera2-based CameraViewImpl; settings such as facing, flash, autofocus and aspect ratio are
	/// kept in fields and written into the repeating preview request whenever a session exists.
	/// </summary>
	public class Api21_Camera2 : CameraViewImpl
	{
		/// <summary>
		/// Steps of the still-capture sequence that PictureCaptureCallback acts on; only LOCKING,
		/// PRECAPTURE and WAITING react to capture results, the other states ignore them.
		/// </summary>
		public enum PictureCaptureCallbackState
		{
			STATE_PREVIEW,
			STATE_LOCKING,
			STATE_LOCKED,
			STATE_PRECAPTURE,
			STATE_WAITING,
			STATE_CAPTURING
		}

		/// <summary>
		/// Maps the view's facing to the Camera2 lens facing; any value other than Back or Front
		/// falls through to Back.
		/// </summary>
		public static LensFacing GetInternalFacings (CameraFacing facing)
		{
			switch (facing)
			{
				case CameraFacing.Back:
					return LensFacing.Back;
				case CameraFacing.Front:
					return LensFacing.Front;
			}

			return LensFacing.Back;
		}



		private readonly CameraManager _camera_manager;
		private readonly CameraDevice.StateCallback _callback_camera_device;
		private readonly CameraCaptureSession.StateCallback _callback_capture_session;
		private readonly PictureCaptureCallback _callback_picture;
		private readonly ImageReader.IOnImageAvailableListener _image_available_listener;
		private readonly ImageReader.IOnImageAvailableListener _frame_available_listener;

		/// <summary>
		/// Last converted frame and its size, overwritten on the frame thread and read later on the
		/// frame-processing thread.
		/// </summary>
		private byte[] _latestFrameData = null;
		private int _latestFrameWidth = 0;
		private int _latestFrameHeight = 0;

		private string _camera_id;
		private CameraCharacteristics _camera_characteristics;
		private CameraDevice _camera;
		private CameraCaptureSession _capture_session;
		private CaptureRequest.Builder _preview_request_builder;
		private ImageReader _image_reader;
		private ImageReader _frame_reader;

		private CameraFacing _facing;
		/// <summary>
		/// _autofocus is the effective mode and can be turned off when the device has no usable AF
		/// mode; _autofocus_setting keeps what the caller asked for and is what GetAutoFocus
		/// reports.
		/// </summary>
		private bool _autofocus, _autofocus_setting;
		private CameraFlash _flash;
		private AspectRatio _aspect_ratio = Constants.DEFAULT_ASPECT_RATIO;
		private int _display_orientation;

		/// <summary>
		/// Three loopers: camera and reader callbacks, frame acquisition, and frame-callback
		/// delivery; all are created in _startBackgroundThread and torn down in
		/// _stopBackgroundThread.
		/// </summary>
		private HandlerThread _background_thread;
		private Handler _background_handler;
		private HandlerThread _frame_thread;
		private Handler _frame_handler;
		private HandlerThread _frame_process_thread;
		private Handler _frame_process_handler;

		// Image reader resolutions for pictures and frames.
		private readonly ResolutionMap _preview_resolutions = new ResolutionMap();
		/// <summary>
		/// Filled by _collectCameraInfo, which empties both maps first so that a camera switch
		/// leaves no stale sizes behind.
		/// </summary>
		private readonly ResolutionMap _picture_resolutions = new ResolutionMap();

		/// <summary>
		/// Upper bound for preview sizes after the first one has been accepted in
		/// _collectCameraInfo.
		/// </summary>
		private static int MAX_PREVIEW_WIDTH = 1920;
		private static int MAX_PREVIEW_HEIGHT = 1080;




		public Api21_Camera2 (IWindowContext window_context, PreviewImpl preview, Context context, ICameraViewCallbacks callbacks)
			: base (window_context, preview, context, callbacks)
		{
			_callback_camera_device = new _CameraDeviceStateCallback (this);
			_callback_capture_session = new _CameraCaptureSessionStateCallback (this);
			_callback_picture = new _PictureCaptureCallback (this);
			_image_available_listener = new _ImageAvailableListener (this);
			_frame_available_listener = new _FrameAvailableListener (this);
			// Once the preview surface reports that it is ready, a session is attempted;
			// _startCaptureSession returns quietly if the camera or the readers are not there yet,
			// and OnOpened tries again later.
			_camera_manager = (CameraManager)context.GetSystemService (Context.CameraService);

			_preview.SetCallback (() => { _startCaptureSession (); });
		}



		#region CameraViewImpl members

		public override bool Start ()
		{
			// Start returns early only when both the device and the JPEG reader are set; _camera
			// is filled in asynchronously by OnOpened.
			if (_camera != null && _image_reader != null)
			{
				Log.Warning ("Camera is already started.");
				return true;
			}

			Log.Debug ("Camera2 starting...");

			_orientation.StartListening (_orientation_listener);

			var facing_ = _facing;
			var facing_internal_ = GetInternalFacings (_facing);
			// If no non-legacy camera matches and the fallback camera is legacy or reports no
			// level, this returns false; exceptions from the lookup propagate to the caller as a
			// wrapped System.Exception.
			if (!_chooseCameraIdByFacing ())
			{
				var facing_now = _facing;
				Log.Warning (string.Format ("Camera2 API is not supported. chooseCameraIdByFacing failed! facing = {0}, facing_internal = {1}, facing now = {2} ", facing_, facing_internal_, facing_now));
				return false;
			}
			// Order matters: the resolutions must be known before _prepareImageReader chooses
			// reader sizes, and the readers must exist before OnOpened reaches
			// _startCaptureSession.
			_collectCameraInfo ();
			_prepareImageReader ();
			_startOpeningCamera ();
			_startBackgroundThread ();

			Log.Debug ("Camera2 started!");
			return true;
		}


		public override void Stop ()
		{
			Log.Debug ("Camera2 stopping...");

			// Stop does nothing only when both the device and the JPEG reader are already null.
			if (_camera == null && _image_reader == null)
			{
				Log.Warning ("Camera is already stopped.");
				return;
			}

			_orientation.StopListening ();

			// Teardown goes from session to device to readers, then the loopers, so no reader is
			// left feeding a live session.
			if (_capture_session != null)
			{
				_capture_session.Close ();
				_capture_session = null;
			}

			if (_camera != null)
			{
				_camera.Close ();
				_camera = null;
			}

			if (_image_reader != null)
			{
				_image_reader.Close ();
				_image_reader = null;
			}

			if (_frame_reader != null)
			{
				_frame_reader.Close ();
				_frame_reader = null;
			}

			_stopBackgroundThread ();

			// Zoom is reset so the next session starts uncropped; the crop rectangle belongs to
			// the sensor of the camera that was just closed.
			_resetZoom ();

			Log.Debug ("Camera2 stopped!");
		}


		public override bool IsCameraOpened ()
		{
			return _camera != null;
		}


		public override void SetFacing (CameraFacing facing)
		{
			if (_facing == facing)
			{
				return;
			}

			_facing = facing;
			// A running camera is restarted so that Start picks the new device; when it is closed,
			// the new facing only takes effect on the next Start.
			if (IsCameraOpened ())
			{
				Stop ();
				Start ();
			}
		}


		public override CameraFacing GetFacing ()
		{
			return _facing;
		}


		public override ImmutableSortedSet<AspectRatio> GetSupportedAspectRatios ()
		{
			// Sizes may not have been collected yet when this is asked before Start, so the camera
			// is chosen and its info is read on demand; a failure there is logged and leaves the
			// set empty.
			if (_preview_resolutions.Count == 0)
			{
				_chooseCameraIdByFacing ();
				try
				{
					_collectCameraInfo ();
				}
				catch (System.Exception e)
				{
					Log.Fatal (String.Format ("Failed to collect camera info, which was needed because _preview_resolutions was empty: {0}", e));
				}
			}
			return _preview_resolutions.GetRatios ();
		}


		public override bool SetAspectRatio (AspectRatio ratio, bool isInitializing)
		{
			// Returns false both for an unchanged ratio and for a ratio the preview sizes do not
			// offer; true means the ratio was stored.
			if (ratio == _aspect_ratio) return false;

			if (!GetSupportedAspectRatios ().Contains (ratio))
			{
				return false;
			}

			_aspect_ratio = ratio;
			Log.Information (String.Format ("Aspect ratio: {0}", _aspect_ratio));

			// During initialization only the field changes; otherwise the readers are rebuilt for
			// the new ratio and any open session is replaced, because the session is bound to the
			// old reader surfaces.
			if (!isInitializing)
			{
				_prepareImageReader ();
				if (_capture_session != null)
				{
					_capture_session.Close ();
					_capture_session = null;
					_startCaptureSession ();
				}
			}

			return true;
		}


		public override AspectRatio GetAspectRatio ()
		{
			return _aspect_ratio;
		}


		public override void SetAutoFocus (bool autoFocus)
		{
			if (_autofocus == autoFocus)
				return;

			_autofocus = autoFocus;
			_autofocus_setting = autoFocus;

			if (_preview_request_builder != null)
			{
				// updateAutoFocus can clear _autofocus again when the device lists no AF mode
				// besides Off.
				updateAutoFocus ();
				if (_capture_session != null)
				{
					try
					{
						_capture_session.SetRepeatingRequest (_preview_request_builder.Build (), _callback_picture, _background_handler);
					}
					catch (CameraAccessException e)
					{
						Log.Warning (String.Format ("Error settings autofocus: {0}", e));
						// _autofocus only reaches this line after being changed, so the toggle
						// restores its previous value; _autofocus_setting keeps the requested one.
						_autofocus = !_autofocus;
					}
				}
			}
		}


		public override bool GetAutoFocus ()
		{
			return _autofocus_setting;
		}


		public override void SetFlash (CameraFlash flash)
		{
			if (_flash == flash)
				return;
			CameraFlash flash_old = _flash;
			_flash = flash;

			// Without a builder no session has been set up yet; OnConfigured applies _flash
			// through updateFlash when the session comes up.
			if (_preview_request_builder != null)
			{
				updateFlash ();
				if (_capture_session != null)
				{
					try
					{
						_capture_session.SetRepeatingRequest (_preview_request_builder.Build (), _callback_picture, _background_handler);
					}
					catch (CameraAccessException)
					{
						// The new mode could not be sent to the camera, so the field goes back to
						// the mode that is still active.
						_flash = flash_old;
					}
				}
			}
		}


		public override CameraFlash GetFlash ()
		{
			return _flash;
		}


		public override void TakePicture ()
		{
			// With autofocus on, the shot is taken later by the state machine through OnReady,
			// once focus (and exposure if needed) has settled; otherwise it is taken immediately.
			if (_autofocus)
			{
				_lockFocus ();
				return;
			}
			_captureStillPicture ();
		}

		public override void SetDisplayOrientation (int displayOrientation)
		{
			_display_orientation = displayOrientation;
			_preview.SetDisplayOrientation (_display_orientation);
		}

		public override int GetCameraDefaultOrientation ()
		{
			try
			{
				// SENSOR_ORIENTATION of the chosen camera in degrees; if characteristics have not
				// been loaded yet, the exception path returns 0.
				var object_ = _camera_characteristics.Get (CameraCharacteristics.SensorOrientation) as Integer;
				return (int)object_;
			}
			catch (System.Exception e)
			{
				Log.Warning (String.Format ("Failed to get CameraDefaultOrientation: {0}", e));
				return 0;
			}
		}

		#endregion



		/// <summary>
		/// Picks the first camera that is not legacy and whose lens matches _facing; otherwise
		/// falls back to the first id and sets _facing to what that camera actually has.
		/// </summary>
		private bool _chooseCameraIdByFacing ()
		{
			try
			{
				var internalFacing = GetInternalFacings (_facing);

				var ids = _camera_manager.GetCameraIdList ();
				if (ids.Length == 0)
				{ // No camera available.
					throw new System.Exception ("No camera available.");
				}
				foreach (var id in ids)
				{
					var characteristics = _camera_manager.GetCameraCharacteristics (id);
					var level = characteristics.Get (CameraCharacteristics.InfoSupportedHardwareLevel) as Integer;
					// Cameras that report no hardware level or only the legacy level are skipped.
					if (level == null || (int)level == (int)InfoSupportedHardwareLevel.Legacy)
					{
						continue;
					}

					var internal_facing = characteristics.Get (CameraCharacteristics.LensFacing) as Integer;
					if (internal_facing == null)
					{
						throw new System.Exception ("Unexpected state: LENS_FACING null");
					}

					if ((int)internal_facing == (int)internalFacing)
					{
						_camera_id = id;
						_camera_characteristics = characteristics;
						return true;
					}
				}

				// Not found! Fallback to default.
				_camera_id = ids [0];
				_camera_characteristics = _camera_manager.GetCameraCharacteristics (_camera_id);
				var level_obj = _camera_characteristics.Get (CameraCharacteristics.InfoSupportedHardwareLevel) as Integer;
				if (level_obj == null || (int)level_obj == (int)InfoSupportedHardwareLevel.Legacy)
				{
					if (level_obj == null)
					{
						Log.Warning ("Camera2 API is not supported. level_obj is null.");
					}
					else if ((int)level_obj == (int)InfoSupportedHardwareLevel.Legacy)
					{
						Log.Warning ("Camera2 API is not supported. level_obj is Legacy.");
					}
					return false;
				}
				var internalFacing_1 = _camera_characteristics.Get (CameraCharacteristics.LensFacing) as Integer;
				if (internalFacing_1 == null)
				{
					throw new System.Exception ("Unexpected state: LENS_FACING null");
				}
				// Makes _facing agree with the fallback lens, e.g. a request for Front on a device
				// where only a back camera qualifies ends with _facing set to Back.
				foreach (var facing in new[] { CameraFacing.Back, CameraFacing.Front })
				{
					if ((int)GetInternalFacings (facing) == (int)internalFacing_1)
					{
						_facing = facing;
						return true;
					}
				}

				// Reached when the lens is neither back nor front; the camera stays selected and
				// is reported as Back.
				Log.Fatal ("Cannot find suitable camera.");
				_facing = CameraFacing.Back;

				return true;
			}
			catch (System.Exception e)
			{
				// Every failure in the lookup, including the ones thrown above, comes out as a new
				// System.Exception whose message carries the original exception text.
				throw new System.Exception (String.Format ("Failed to get a list of camera devices {0}", e));
			}
		}


		private void _collectCameraInfo ()
		{
			var map = _camera_characteristics.Get (CameraCharacteristics.ScalerStreamConfigurationMap) as StreamConfigurationMap;
			if (map == null)
			{
				throw new InvalidOperationException ("Failed to get configuration map: " + _camera_id);
			}

			_picture_resolutions.Clear ();

			// Devices on API 23 and later can list extra high-resolution JPEG sizes, which are
			// added before the regular ones.
			if ((int)Build.VERSION.SdkInt >= 23 &&
				map.GetHighResolutionOutputSizes ((int)ImageFormatType.Jpeg) is var highResSizes &&
				highResSizes != null)
			{
				foreach (var size in highResSizes)
				{
					Log.Debug (String.Format ("Found Picture Resolution: {0} (High-Res)", size));
					_picture_resolutions.Add (new Resolution (size.Width, size.Height));
				}
			}

			foreach (var size in map.GetOutputSizes ((int)ImageFormatType.Jpeg))
			{
				Log.Debug (String.Format ("Found Picture Resolution: {0}", size));
				_picture_resolutions.Add (new Resolution (size.Width, size.Height));
			}

			_preview_resolutions.Clear ();
			foreach (var size in map.GetOutputSizes (Class.FromType (_preview.GetOutputClass ())))
			{
				var width = size.Width;
				var height = size.Height;
				var size_resolution = new Resolution (width, height);

				// A preview size is kept only if its aspect ratio is also offered for pictures, so
				// the preview and still images can share one ratio.
				if (_picture_resolutions.GetRatios ().Contains (size_resolution.GetAspectRatio ()))
				{
					// The first matching size is accepted regardless of the cap, so at least one
					// preview size exists per run; e.g. 3840x2160 first is kept, then 2560x1440 is
					// dropped and 1920x1080 is kept.
					if (_preview_resolutions.Count == 0 || (width <= MAX_PREVIEW_WIDTH && height <= MAX_PREVIEW_HEIGHT))
					{
						Log.Debug (String.Format ("Found Preview Resolution: {0}", size));
						_preview_resolutions.Add (new Resolution (width, height));
					}
				}
			}

			Log.Information (String.Format ("Resulting Picture Resolutions: {0}", _picture_resolutions));
			Log.Information (String.Format ("Resulting Preview Resolutions: {0}", _preview_resolutions));

			// If the current ratio is not among the preview ratios, the first ratio of the set is
			// used instead.
			if (!_preview_resolutions.GetRatios ().Contains (_aspect_ratio))
			{
				_aspect_ratio = _preview_resolutions.GetRatios ().First ();
				Log.Information (String.Format ("Aspect ratio: {0}", _aspect_ratio));
			}
		}


		private void _prepareImageReader ()
		{
			// Old readers are closed before new ones replace them.
			if (_image_reader != null)
			{
				_image_reader.Close ();
			}
			if (_frame_reader != null)
			{
				_frame_reader.Close ();
			}

			var pictureSizes = _picture_resolutions.GetResolutions (_aspect_ratio);
			_picture_size_selected = _findBestPictureResolution (pictureSizes);
			// The JPEG reader holds only one image, so each picture must be read and closed in
			// _ImageAvailableListener before the next one can arrive.
			_image_reader = ImageReader.NewInstance (_picture_size_selected.Width, _picture_size_selected.Height, ImageFormatType.Jpeg, 1);

			var frameSizes = _preview_resolutions.GetResolutions (_aspect_ratio);
			// The last entry of the preview list for the ratio is used for the YUV frame stream.
			var frameSize = frameSizes.Last ();

			_frame_reader = ImageReader.NewInstance (frameSize.Width, frameSize.Height, ImageFormatType.Yuv420888, 1);

			_image_reader.SetOnImageAvailableListener (_image_available_listener, _background_handler);
			_frame_reader.SetOnImageAvailableListener (_frame_available_listener, _background_handler);
		}


		private void _startOpeningCamera ()
		{
			try
			{
				_camera_manager.OpenCamera (_camera_id, _callback_camera_device, _background_handler);
			}
			catch (System.Exception e)
			{
				Log.Error (e);
			}
		}

		private void _startCaptureSession ()
		{
			// Preconditions: an open device, a ready preview surface and both readers; this is
			// called from both the preview-ready callback and OnOpened, and only the later of the
			// two gets past this check.
			if (!IsCameraOpened () || !_preview.IsReady () || _image_reader == null || _frame_reader == null)
			{
				return;
			}

			_preview_size_selected = _findBestPreviewResolution ();
			_preview.SetBufferSize (_preview_size_selected.Width, _preview_size_selected.Height);

			var surface = _preview.GetSurface ();
			var imageSurface = _frame_reader.Surface;

			// Building the session runs on a thread-pool task; the session result itself comes
			// back through _callback_capture_session on the background handler.
			Task.Factory.StartNew (() =>
			{
				const int maxAttempts = 10;
				for (var attempt = 1; attempt <= maxAttempts; attempt++)
				{
					try
					{
						// The repeating preview request targets only the preview and frame
						// surfaces; the JPEG surface is registered in the session but is written
						// only by _captureStillPicture's request.
						_preview_request_builder = _camera.CreateCaptureRequest (CameraTemplate.Preview);
						_preview_request_builder.AddTarget (surface);
						_preview_request_builder.AddTarget (imageSurface);
						_camera.CreateCaptureSession (
							new List<Surface>
							{
								surface,
								_image_reader.Surface,
								_frame_reader.Surface
							}, _callback_capture_session, _background_handler);
						break;
					}
					catch (AggregateException)
					{
						System.Threading.Thread.Sleep (1000);
						if (attempt == maxAttempts)
							break;
					}
					catch (System.Exception ex)
					{
						// Any other exception ends the loop and offers a dialog; choosing try
						// again reruns the whole session setup on the main thread.
						Log.Fatal (ex);

						var button_details = "#details".Translate ();
						var button_try_again = "#button try again".Translate ();

						Dialogs.OpenButtonDialog (new ButtonDialogParameters (context: _window_context)
						{
							ButtonPositive = "OK",
							ButtonNeutral  = button_details,
							ButtonNegative = button_try_again,
							Message        = "#error camera capture session failed",
							Title          = "#camera",

							HandleResult = res =>
							{
								if (res == button_details)
									Dialogs.OpenMessageBox (_window_context, ex);
								else if (res == button_try_again)
									MainThread.Of (_window_context.Wrapper).BeginInvokeOnMainThread (() => { _startCaptureSession (); });
							}
						});

						break;
					}
				}
			});
		}


		/// <summary>
		/// Returns the first size, in the order GetResolutions lists them for the current ratio,
		/// that covers the preview surface in both dimensions, comparing long side to long side.
		/// </summary>
		private Resolution _findBestPreviewResolution ()
		{
			var width = _preview.Width;
			var height = _preview.Height;
			int surfaceLonger, surfaceShorter;
			// Orientation is normalised: a 720x1280 portrait view gives longer 1280 and shorter
			// 720, so 1280x720 qualifies while 960x540 does not.
			if (width < height)
			{
				surfaceLonger = height;
				surfaceShorter = width;
			}
			else
			{
				surfaceLonger = width;
				surfaceShorter = height;
			}

			// Find the first size that is at least as large as the preview.
			var sizes = _preview_resolutions.GetResolutions (_aspect_ratio);
			foreach (var size in sizes)
			{
				if (size.Width >= surfaceLonger && size.Height >= surfaceShorter)
				{
					return size;
				}
			}

			// If none such exist, then just return the largest available size,
			// anyway.
			return sizes.Last ();
		}


		#region Update states

		/// <summary>
		/// Writes the AF mode into the preview builder and must run before the builder is built for
		/// a repeating request.
		/// </summary>
		private void updateAutoFocus ()
		{
			if (_autofocus_setting)
			{
				var supportedAfModes = _camera_characteristics.Get (CameraCharacteristics.ControlAfAvailableModes).ToArray<int> ();
				// A camera whose AF mode list is empty or only Off gets autofocus turned off, so
				// TakePicture then skips the focus lock and captures directly.
				if ((supportedAfModes == null || supportedAfModes.Length == 0) || (supportedAfModes.Length == 1 && supportedAfModes [0] == (int)ControlAFMode.Off))
				{
					_autofocus = false;
					_preview_request_builder.Set (CaptureRequest.ControlAfMode, (int)ControlAFMode.Off);
					return;
				}
				_preview_request_builder.Set (CaptureRequest.ControlAfMode, (int)ControlAFMode.ContinuousPicture);
			}
			else
			{
				_preview_request_builder.Set (CaptureRequest.ControlAfMode, (int)ControlAFMode.Off);
			}
		}


		/// <summary>
		/// Torch keeps auto-exposure on and turns the flash mode to torch; every other setting
		/// leaves FlashMode off and lets the AE mode decide whether to fire.
		/// </summary>
		private void updateFlash ()
		{
			switch (_flash)
			{
				case CameraFlash.Off:
					_preview_request_builder.Set (CaptureRequest.ControlAeMode, (int)ControlAEMode.On);
					_preview_request_builder.Set (CaptureRequest.FlashMode, (int)FlashMode.Off);
					break;
				case CameraFlash.On:
					_preview_request_builder.Set (CaptureRequest.ControlAeMode, (int)ControlAEMode.AlwaysFlash);
					_preview_request_builder.Set (CaptureRequest.FlashMode, (int)FlashMode.Off);
					break;
				case CameraFlash.Torch:
					_preview_request_builder.Set (CaptureRequest.ControlAeMode, (int)ControlAEMode.On);
					_preview_request_builder.Set (CaptureRequest.FlashMode, (int)FlashMode.Torch);
					break;
				case CameraFlash.Auto:
					_preview_request_builder.Set (CaptureRequest.ControlAeMode, (int)ControlAEMode.AutoFlash);
					_preview_request_builder.Set (CaptureRequest.FlashMode, (int)FlashMode.Off);
					break;
				case CameraFlash.RedEye:
					_preview_request_builder.Set (CaptureRequest.ControlAeMode, (int)ControlAEMode.AutoFlashRedeye);
					_preview_request_builder.Set (CaptureRequest.FlashMode, (int)FlashMode.Off);
					break;
			}
		}

		#endregion Update states



		/// <summary>
		/// Starts the still-capture sequence: a single AF-start request is sent while the callback
		/// is in LOCKING, and _process carries it on from the capture results.
		/// </summary>
		private void _lockFocus ()
		{
			if (_capture_session == null)
			{
				return;
			}
			// The trigger stays set in the builder until _unlockFocus replaces it with Cancel and
			// then Idle.
			_preview_request_builder.Set (CaptureRequest.ControlAfTrigger, (int)ControlAFTrigger.Start);
			try
			{
				_callback_picture.SetState(PictureCaptureCallbackState.STATE_LOCKING);
				_capture_session.Capture (_preview_request_builder.Build(), _callback_picture, _background_handler);
			}
			catch (System.Exception e)
			{
				Log.Error (e);
			}
		}


		/// <summary>
		/// Builds a separate still request aimed only at the JPEG reader, pauses the preview, and
		/// lets the completion callback restore it.
		/// </summary>
		private void _captureStillPicture ()
		{
			try
			{
				var builder = _camera.CreateCaptureRequest (CameraTemplate.StillCapture);
				builder.Set (CaptureRequest.JpegQuality, (sbyte)80);

				builder.AddTarget (_image_reader.Surface);

				// The AF mode is copied from the preview request so the still shot uses the same
				// focus mode that was just locked.
				builder.Set (CaptureRequest.ControlAfMode, _preview_request_builder.Get (CaptureRequest.ControlAfMode));

				// The pinch-zoom crop rectangle is applied to the still shot too, so the picture
				// matches the zoomed preview.
				if (zoom != null)
				{
					builder.Set (CaptureRequest.ScalerCropRegion, zoom);
				}

				switch (_flash)
				{
					case CameraFlash.Off:
						builder.Set (CaptureRequest.ControlAeMode, (int)ControlAEMode.On);
						builder.Set (CaptureRequest.FlashMode, (int)FlashMode.Off);
						break;
					case CameraFlash.On:
						builder.Set (CaptureRequest.ControlAeMode, (int)ControlAEMode.AlwaysFlash);
						break;
					case CameraFlash.Torch:
						builder.Set (CaptureRequest.ControlAeMode, (int)ControlAEMode.On);
						builder.Set (CaptureRequest.FlashMode, (int)FlashMode.Torch);
						break;
					case CameraFlash.Auto:
						builder.Set (CaptureRequest.ControlAeMode, (int)ControlAEMode.AutoFlash);
						break;
					// Here RedEye uses plain auto-flash, while updateFlash uses the red-eye AE
					// mode for the preview request.
					case CameraFlash.RedEye:
						builder.Set (CaptureRequest.ControlAeMode, (int)ControlAEMode.AutoFlash);
						break;
				}

				// The repeating preview request is stopped so that the still request is not queued
				// behind preview frames.
				_capture_session.StopRepeating ();

				if (_callback_focus_locked != null)
				{
					// The focus-locked callback is posted to the view's thread and is checked
					// again when it runs.
					_preview.GetView ().Post (() =>
					{
						if (_callback_focus_locked != null)
							_callback_focus_locked();
					});
				}

				// When the still capture completes, _unlockFocus puts the preview back on its
				// repeating request.
				_capture_session.Capture (builder.Build(), new _CaptureStillPictureCaptureCallback (() => { _unlockFocus (); }), _background_handler);
			}
			catch (System.Exception e)
			{
				Log.Debug (String.Format ("_preview = {0}", _preview));
				Log.Debug (String.Format ("mCamera = {0}", _camera));
				Log.Debug (String.Format ("mImageReader = {0}", _image_reader));
				Log.Debug (String.Format ("_backgroundHandler = {0}", _background_handler));
				Log.Debug (String.Format ("mCaptureSession = {0}", _capture_session));

				Log.Fatal (e);
				Dialogs.OpenMessageBox (_window_context, e);
			}
		}


		/// <summary>
		/// Capture callback that runs one action when a single request completes.
		/// </summary>
		private class _CaptureStillPictureCaptureCallback : CameraCaptureSession.CaptureCallback
		{
			readonly Action _action;

			public _CaptureStillPictureCaptureCallback(Action action)
			{
				_action = action;
			}

			public override void OnCaptureCompleted(CameraCaptureSession session, CaptureRequest request, TotalCaptureResult result)
			{
				_action?.Invoke();
			}
		}

		/// <summary>
		/// Sends one AF-cancel request to release the lock, then restores the repeating preview
		/// request with the trigger set to Idle and the state back to PREVIEW.
		/// </summary>
		private void _unlockFocus ()
		{
			if (_capture_session == null)
			{
				return;
			}

			_preview_request_builder.Set (CaptureRequest.ControlAfTrigger, (int)ControlAFTrigger.Cancel);

			try
			{
				_capture_session.Capture (_preview_request_builder.Build(), _callback_picture, _background_handler);
				updateAutoFocus ();
				updateFlash ();
				// Idle is set so the rebuilt repeating request does not keep sending the cancel
				// trigger.
				_preview_request_builder.Set (CaptureRequest.ControlAfTrigger, (int)ControlAFTrigger.Idle);

				_capture_session.SetRepeatingRequest (_preview_request_builder.Build(), _callback_picture, _background_handler);
				_callback_picture.SetState(PictureCaptureCallbackState.STATE_PREVIEW);
			}
			catch (System.Exception e)
			{
				Log.Error (e);
			}
		}


		/// <summary>
		/// Must run before any handler is used; the frame listener returns early while
		/// _frame_handler is null.
		/// </summary>
		private void _startBackgroundThread ()
		{
			_background_thread = new HandlerThread ("CameraBackground");
			_background_thread.Start ();
			_background_handler = new Handler (_background_thread.Looper);

			_frame_thread = new HandlerThread ("CameraFrameBackground");
			_frame_thread.Start ();
			_frame_handler = new Handler (_frame_thread.Looper);

			_frame_process_thread = new HandlerThread ("CameraFrameProcessBackground");
			_frame_process_thread.Start ();
			_frame_process_handler = new Handler (_frame_process_thread.Looper);
		}


		private void _stopBackgroundThread ()
		{
			try
			{
				if (_background_thread != null)
				{
					// The camera looper exits with QuitSafely, which lets messages that are
					// already due finish; the frame loopers use Quit.
					_background_thread.QuitSafely ();
				}
				if (_background_thread != null)
				{
					_background_thread.Join ();
				}
				_background_thread = null;
				_background_handler = null;
			}
			catch (System.Exception e)
			{
				Log.Error (e);
			}

			// Each looper is stopped in its own try block, so a failure with one still lets the
			// others be stopped and cleared.
			try
			{
				if (_frame_thread != null)
				{
					_frame_thread.Quit ();
				}

				if (_frame_thread != null)
					_frame_thread.Join ();

				_frame_thread = null;
				_frame_handler = null;
			}
			catch (System.Exception e)
			{
				Log.Error (e);
			}

			try
			{
				if (_frame_process_thread != null)
				{
					_frame_process_thread.Quit ();
				}

				if (_frame_process_thread != null)
					_frame_process_thread.Join ();

				_frame_process_thread = null;
				_frame_process_handler = null;
			}
			catch (System.Exception e)
			{
				Log.Error (e);
			}
		}

		/// <summary>
		/// Pinch state: finger spacing at the last move (null between pinches), cached maximum
		/// digital zoom, current zoom factor of at least 1, and the crop rectangle, which is null
		/// when unzoomed.
		/// </summary>
		protected float? mZoomDistance;
		protected float? maximumZoomLevel;
		protected float zoomLevel = 1f;
		protected Android.Graphics.Rect zoom;

		public override bool Zoom (MotionEvent e)
		{
			try
			{
				// Returns false without changing anything when the sensor does not report its
				// active array size.
				if (!(_camera_characteristics.Get(CameraCharacteristics.SensorInfoActiveArraySize) is Android.Graphics.Rect activeArraySize)) return false;

				if (!maximumZoomLevel.HasValue)
					maximumZoomLevel = (float)_camera_characteristics.Get(CameraCharacteristics.ScalerAvailableMaxDigitalZoom);

				var currentFingerSpacing = getFingerSpacing(e);
				// The first move of a pinch only records the spacing as a baseline and changes no
				// zoom.
				if (!mZoomDistance.HasValue)
				{
					mZoomDistance = currentFingerSpacing;
					return true;
				}

				bool zoomIn;
				float delta;

				if (currentFingerSpacing >= mZoomDistance.Value)
				{
					zoomIn = true;
					delta = currentFingerSpacing - mZoomDistance.Value;
				}
				else
				{
					zoomIn = false;
					delta = mZoomDistance.Value - currentFingerSpacing;
				}

				// The change in finger spacing in pixels is divided by pixelsPerOneZoomLevel to
				// give a change in zoom factor.
				delta = delta / pixelsPerOneZoomLevel;

				// The result is clamped to the range from 1 to the maximum digital zoom, e.g.
				// level 3.5 with maximum 4 and delta 1 ends at exactly 4.
				if (zoomIn && (zoomLevel + delta > maximumZoomLevel))
				{
					delta = (float)(maximumZoomLevel - zoomLevel);
				}
				else if (!zoomIn && (zoomLevel - delta < 1f))
				{
					delta = zoomLevel - 1f;
				}

				if (zoomIn)
					zoomLevel += delta;
				else
					zoomLevel -= delta;

				// The crop keeps the centre 1/zoomLevel of the sensor; e.g. a 4000x3000 array at
				// level 2 yields the rectangle (1000, 750, 3000, 2250).
				var cropWidth = 1 / zoomLevel;
				var cropH = 1 / zoomLevel;
				var croppedWidth = activeArraySize.Width() - (int)Math.Round(activeArraySize.Width() * cropWidth);
				var croppedHeight = activeArraySize.Height() - (int)Math.Round(activeArraySize.Height() * cropH);
				zoom = new Android.Graphics.Rect(croppedWidth / 2, croppedHeight / 2, activeArraySize.Width() - croppedWidth / 2, activeArraySize.Height() - croppedHeight / 2);

				_preview_request_builder.Set (CaptureRequest.ScalerCropRegion, zoom);

				_capture_session.SetRepeatingRequest (_preview_request_builder.Build (), _callback_picture, _background_handler);

				// The baseline moves to the current spacing, so each move adds only the change
				// since the previous move.
				mZoomDistance = currentFingerSpacing;
				return true;
			}
			catch (System.Exception ex)
			{
				Log.Fatal (ex);
				Dialogs.OpenMessageBox (_window_context, ex);
				return false;
			}
		}

		/// <summary>
		/// Clearing the baseline makes the next pinch start fresh, without a jump from the old
		/// finger spacing.
		/// </summary>
		public override void OnPinchFingerUp()
		{
			mZoomDistance = default(float?);
		}

		private void _resetZoom ()
		{
			zoomLevel = 1f;
			zoom = null;
			mZoomDistance = default(float?);
		}

		#region Listener stuff

		/// <summary>
		/// Device callbacks: opening stores the device and tries to start the session, while a
		/// disconnect or an error drops the reference so IsCameraOpened reports false.
		/// </summary>
		private class _CameraDeviceStateCallback : CameraDevice.StateCallback
		{
			private readonly Api21_Camera2 _that;

			public _CameraDeviceStateCallback(Api21_Camera2 that)
			{
				_that = that;
			}

			public override void OnDisconnected (CameraDevice camera)
			{
				_that._camera = null;
			}

			public override void OnError (CameraDevice camera, [GeneratedEnum] CameraError error)
			{
				Log.Fatal ("onError: " + camera.Id + " (" + error.ToString() + ")");
				Dialogs.OpenMessageBox (_that._window_context, "onError: " + camera.Id + " (" + error.ToString () + ")");
				_that._camera = null;
			}

			public override void OnOpened (CameraDevice camera)
			{
				_that._camera = camera;
				_that._startCaptureSession ();
			}
		}

		private class _CameraCaptureSessionStateCallback : CameraCaptureSession.StateCallback
		{
			private readonly Api21_Camera2 _that;

			public _CameraCaptureSessionStateCallback(Api21_Camera2 that)
			{
				_that = that;
			}

			/// <summary>
			/// A session that finishes configuring after the camera was dropped is ignored;
			/// otherwise it becomes the current session and the first repeating preview request is
			/// sent with the current AF and flash settings.
			/// </summary>
			public override void OnConfigured (CameraCaptureSession session)
			{
				if (_that._camera == null)
				{
					return;
				}
				_that._capture_session = session;
				_that.updateAutoFocus ();
				_that.updateFlash ();
				try
				{
					_that._capture_session.SetRepeatingRequest (_that._preview_request_builder.Build (), _that._callback_picture, _that._background_handler);
				}
				catch (System.Exception e)
				{
					Log.Fatal (e);
				}
			}

			public override void OnConfigureFailed (CameraCaptureSession session)
			{
				Log.Error ("Failed to configure capture session.");
			}

			public override void OnClosed (CameraCaptureSession session)
			{
				// Only the current session is cleared, so when a replaced session finishes closing
				// it does not erase the newer one.
				if (_that._capture_session != null && _that._capture_session.Equals (session))
				{
					_that._capture_session = null;
				}
			}
		}

		private class _PictureCaptureCallback : PictureCaptureCallback
		{
			readonly Api21_Camera2 _that;

			public _PictureCaptureCallback(Api21_Camera2 that)
			{
				_that = that;
			}

			/// <summary>
			/// Sends the AE precapture trigger once, then sets it back to Idle in the builder so
			/// later requests built from it do not trigger again.
			/// </summary>
			public override void OnPrecaptureRequired ()
			{
				_that._preview_request_builder.Set (CaptureRequest.ControlAePrecaptureTrigger, (int)ControlAEPrecaptureTrigger.Start);
				SetState (PictureCaptureCallbackState.STATE_PRECAPTURE);
				try
				{
					_that._capture_session.Capture (_that._preview_request_builder.Build(), this, _that._background_handler);
					_that._preview_request_builder.Set (CaptureRequest.ControlAePrecaptureTrigger, (int)ControlAEPrecaptureTrigger.Idle);
				}
				catch (System.Exception e)
				{
					Log.Fatal (e);
				}
			}

			/// <summary>
			/// Called by the state machine once focus and exposure allow the shot.
			/// </summary>
			public override void OnReady ()
			{
				_that._captureStillPicture ();
			}
		}

		private class _ImageAvailableListener : Java.Lang.Object, ImageReader.IOnImageAvailableListener
		{
			private readonly Api21_Camera2 _that;

			public _ImageAvailableListener(Api21_Camera2 that)
			{
				_that = that;
			}

			void ImageReader.IOnImageAvailableListener.OnImageAvailable (ImageReader reader)
			{
				// using disposes the image afterwards, which frees the single reader slot for the
				// next picture.
				using (var image = reader.AcquireNextImage ())
				{
					var rotation = _that.GetRotationDegrees ();

					var planes = image.GetPlanes ();

					if (planes.Length == 0)
						return;
					// A JPEG image has one plane; its whole buffer, sized by Capacity, is copied
					// out and passed on with the current rotation.
					var buffer = planes [0].Buffer;
					var data = new byte[buffer.Capacity ()];
					buffer.Get (data);
					_that._sendPictureTaken(data, rotation);
				}
			}
		}

		private class _FrameAvailableListener : Java.Lang.Object, ImageReader.IOnImageAvailableListener
		{
			private readonly Api21_Camera2 _that;

			public _FrameAvailableListener(Api21_Camera2 that)
			{
				_that = that;
			}

			/// <summary>
			/// Frames are taken on the frame thread so the camera looper is not held up while they
			/// are converted.
			/// </summary>
			void ImageReader.IOnImageAvailableListener.OnImageAvailable (ImageReader reader)
			{
				if (_that._frame_handler == null)
				{
					return;
				}

				_that._frame_handler.Post (() =>
				{
					// The image can be null, e.g. when no new frame is waiting by the time this
					// runs.
					var image = reader.AcquireNextImage ();
					if (image == null)
					{
						return;
					}

					try
					{
						var rotation = _that.GetRotationDegrees ();
						// Without a frame callback the frame is just closed, so the reader keeps
						// delivering new ones.
						if (_that._callback_frame != null)
						{
							_that._latestFrameData = Utils.YUV420toNV21(image);
							_that._latestFrameWidth = image.Width;
							_that._latestFrameHeight = image.Height;
							_that._frame_process_handler.Post (
								delegate
								{
									// The fields are read when this delegate runs, so it delivers
									// the newest stored frame at that time; rotation is the value
									// taken for this frame.
									_that._callback_frame?.Invoke (_that._latestFrameData, _that._latestFrameWidth, _that._latestFrameHeight, rotation);
								}
							);
						}
					}
					finally
					{
						// Closing the image in all cases is needed because the frame reader holds
						// only one image.
						image.Close ();
					}
				});
			}
		}

		/// <summary>
		/// Capture callback that advances the still-capture sequence from both partial and final
		/// results; mState is set by _lockFocus, _unlockFocus and by itself.
		/// </summary>
		private abstract class PictureCaptureCallback : CameraCaptureSession.CaptureCallback
		{
			private PictureCaptureCallbackState mState;

			public abstract void OnReady ();

			public abstract void OnPrecaptureRequired ();

			public PictureCaptureCallback()
			{
			}

			public void SetState (PictureCaptureCallbackState state)
			{
				mState = state;
			}

			public override void OnCaptureProgressed (CameraCaptureSession session, CaptureRequest request, CaptureResult partialResult)
			{
				_process (partialResult);
			}

			public override void OnCaptureCompleted (CameraCaptureSession session, CaptureRequest request, TotalCaptureResult result)
			{
				_process (result);
			}

			private void _process (CaptureResult result)
			{
				switch (mState)
				{
					case PictureCaptureCallbackState.STATE_LOCKING:
						{
							var af = result.Get (CaptureResult.ControlAfState) as Integer;
							// In LOCKING nothing happens until AF reports a locked state, focused
							// or not; missing AF data also means waiting.
							if (af == null || (af.IntValue() != (int)ControlAFState.FocusedLocked && af.IntValue() != (int)ControlAFState.NotFocusedLocked))
							{
								break;
							}
							var ae = result.Get (CaptureResult.ControlAeState) as Integer;
							// Missing or converged AE data goes straight to the shot; any other AE
							// state first runs a precapture sequence through the LOCKED state.
							if (ae == null || ae.IntValue() == (int)ControlAEState.Converged)
							{
								SetState (PictureCaptureCallbackState.STATE_CAPTURING);
								OnReady ();
							}
							else
							{
								SetState (PictureCaptureCallbackState.STATE_LOCKED);
								OnPrecaptureRequired ();
							}
							break;
						}

					case PictureCaptureCallbackState.STATE_PRECAPTURE:
						{
							var ae = result.Get (CaptureResult.ControlAeState) as Integer;
							// PRECAPTURE moves to WAITING once AE reports that the sequence is
							// running, needs flash, or has converged, or when no AE data is
							// reported.
							if (ae == null || ae.IntValue() == (int)ControlAEState.Precapture ||
								ae.IntValue() == (int)ControlAEState.FlashRequired ||
								ae.IntValue() == (int)ControlAEState.Converged)
							{
								SetState (PictureCaptureCallbackState.STATE_WAITING);
							}
							break;
						}

					case PictureCaptureCallbackState.STATE_WAITING:
						{
							var ae = result.Get (CaptureResult.ControlAeState) as Integer;
							// WAITING shoots as soon as AE is no longer in Precapture, or when no
							// AE data is reported.
							if (ae == null || ae.IntValue() != (int)ControlAEState.Precapture)
							{
								SetState (PictureCaptureCallbackState.STATE_CAPTURING);
								OnReady ();
							}
							break;
						}
				}
			}
		}
		#endregion
	}
}
