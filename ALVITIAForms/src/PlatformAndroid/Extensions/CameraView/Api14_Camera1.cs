/*
 * Drives a camera through the legacy android.hardware.Camera API for a camera view. Start picks
 * the camera whose facing matches the request, opens it, fills the preview and picture resolution
 * maps, applies parameters and starts the preview; Stop undoes this and releases the camera.
 * Aspect ratio, autofocus, flash and display orientation are kept in fields while the camera is
 * closed and are written into the shared _camera_parameters object once it opens, mainly through
 * _adjustCameraParameters. Preview frames go to the frame callback on a background HandlerThread,
 * which is stopped during a still capture and restarted from the picture callback. Pinch gestures
 * change the zoom level in steps.
 */
using Android.Annotation;
using Android.Graphics;
using Android.Hardware;
using Android.OS;
using Android.Views;
using ALVITIA.Forms;
using ALVITIA.Logging;
using ALVITIA.Standard;
using Java.Lang;
using Java.Util.Concurrent.Atomic;
using System;
using System.Collections.Immutable;
using System.Linq;
using AspectRatio = ALVITIA.Forms.AspectRatio;
using Camera = Android.Hardware.Camera;
using Size = Android.Hardware.Camera.Size;

namespace ALVITIA.PlatformAndroid.Extensions.CameraView
{
    public class Api14_Camera1 : CameraViewImpl
    {
        /// <summary>
        /// Stored in _camera_id by chooseCamera when no camera has the requested facing; that value
        /// is then passed to Camera.Open unchanged.
        /// </summary>
        private static int INVALID_CAMERA_ID = -1;

        private int _camera_id;

        private Camera _camera;
        /// <summary>
        /// Fetched once per open; the setters change this object and then push it back with
        /// SetParameters, so it has to belong to the camera currently open.
        /// </summary>
        private Camera.Parameters _camera_parameters;
        private Camera.CameraInfo _camera_info = new Camera.CameraInfo();

        /// <summary>
        /// Both maps group sizes by aspect ratio and are cleared and refilled from the opened
        /// camera's supported sizes on every open.
        /// </summary>
        private ResolutionMap _preview_resolutions = new ResolutionMap();
        private ResolutionMap _picture_resolutions = new ResolutionMap();

        private AspectRatio _aspect_ratio;

        /// <summary>
        /// True between Start and Stop; _adjustCameraParameters uses it to stop and restart the
        /// preview around size changes.
        /// </summary>
        private bool _is_showing_preview;

        /// <summary>
        /// Last requested autofocus state, applied to the parameters whenever they are adjusted.
        /// </summary>
        private bool _autofocus = false;

        private CameraFacing _facing;

        private CameraFlash _flash;

        private int _display_orientation = 0;

        /// <summary>
        /// Handler on _frame_thread that runs the frame callback; null while the thread is stopped,
        /// which makes the preview callback drop frames.
        /// </summary>
        private Handler _frame_handler;

        private HandlerThread _frame_thread;

        /// <summary>
        /// Finger spacing at the last applied zoom step of the current pinch; null between pinches.
        /// </summary>
        protected float? _zoom_distance = null;

        /// <summary>
        /// Set during a still capture so preview frames are ignored and an overlapping capture
        /// request does nothing.
        /// </summary>
        private AtomicBoolean _isPictureCaptureInProgress = new AtomicBoolean(false);

        /// <summary>
        /// Newest preview buffer; a width or height of zero means it has not yet been read from the
        /// camera parameters.
        /// </summary>
        private byte[] _latestFrameData;
        private int _latestFrameWidth = 0;
        private int _latestFrameHeight = 0;

        public Api14_Camera1(IWindowContext window_context, PreviewImpl preview, Android.Content.Context context, ICameraViewCallbacks callbacks) : base(window_context, preview, context, callbacks)
        {
            // Runs when the preview surface appears or changes size while a camera is open:
            // attaches the new surface, recomputes sizes that depend on the view's dimensions and
            // installs the frame callback again.
            preview.SetCallback(new SurfaceChangedDelegate(() =>
            {
                if (_camera != null)
                {
                    this._setupPreview();
                    this._adjustCameraParameters();
                    this._setupPreviewCallback();
                }
            }));
        }

        public override bool Start()
        {
            // The listener is started first and stopped again if the camera fails to open.
            _orientation.StartListening(_orientation_listener);

            this.chooseCamera();
            // _openCamera catches its own exceptions, so a failure only shows as _camera staying
            // null, checked next.
            this._openCamera();
            if (!this.IsCameraOpened())
            {
                _orientation.StopListening();
                return false;
            }
            // If the surface is not ready yet, attaching it is left to the surface-changed handler
            // set up in the constructor.
            if (_preview.IsReady())
            {
                this._setupPreview();
                this._setupPreviewCallback();
            }
            _is_showing_preview = true;

            // The frame thread is started before StartPreview so the first frames find a handler.
            this._startBackgroundThread();
            _camera.StartPreview();
            return true;
        }

        public override void Stop()
        {
            _orientation.StopListening();

            // Zero sizes make the next frame after a restart read the preview size again, which
            // may differ after a facing change.
            _latestFrameWidth = 0;
            _latestFrameHeight = 0;

            // Stopping the thread first nulls the handler, so frames that arrive before
            // StopPreview are dropped.
            this._stopBackgroundThread();
            if (_camera != null)
            {
                _camera.StopPreview();
            }
            _is_showing_preview = false;

            // Clears the preview callback and nulls _camera, so IsCameraOpened returns false
            // afterwards.
            _releaseCamera();
        }

        private void _setupPreview()
        {
            try
            {
                Log.Debug($"output class: {_preview.GetOutputClass()}");
                // The TextureView preview reports SurfaceTexture, so only a preview reporting
                // ISurfaceHolder takes the SetPreviewDisplay branch.
                if (_preview.GetOutputClass() == typeof(Android.Views.ISurfaceHolder))
                {
                    _camera.SetPreviewDisplay(_preview.GetSurfaceHolder());
                }
                else
                {
                    _camera.SetPreviewTexture((Android.Graphics.SurfaceTexture)_preview.GetSurfaceTexture());
                }
            }
            catch (System.Exception e)
            {
                // Failures are logged and shown in a message box instead of propagating to the
                // caller.
                Log.Error(e);
                Dialogs.OpenMessageBox(_window_context, e);
            }
        }

        private void _setupPreviewCallback()
        {
            try
            {
                _camera.SetPreviewCallback(new CameraPreviewCallback((e) =>
                {
                    var (data, camera) = e;
                    // A frame is skipped when it has no data, a picture is being taken, or the
                    // frame thread is stopped.
                    if (data == null || _isPictureCaptureInProgress.Get() || _frame_handler == null)
                        return;

                    if (_callback_frame != null)
                    {
                        // Only one buffer is kept; the posted action reads the field when it runs,
                        // so it delivers whichever frame is newest at that moment.
                        _latestFrameData = data;
                        // The preview size is read from the camera once per Start and then reused
                        // for every frame.
                        if (_latestFrameWidth == 0)
                        {
                            _latestFrameWidth = camera.GetParameters().PreviewSize.Width;
                        }
                        if (_latestFrameHeight == 0)
                        {
                            _latestFrameHeight = camera.GetParameters().PreviewSize.Height;
                        }

                        _frame_handler.Post(() =>
                        {
                            // Runs on the frame thread; the rotation is computed at the time of
                            // delivery.
                            _callback_frame?.Invoke(_latestFrameData, _latestFrameWidth, _latestFrameHeight, GetRotationDegrees());
                        });
                    }
                }));
            }
            catch (System.Exception e)
            {
                Log.Error(e);
                Dialogs.OpenMessageBox(_window_context, e);
            }
        }

        public override bool IsCameraOpened()
        {
            return _camera != null;
        }

        /// <summary>
        /// On an open camera a change of facing restarts it, so chooseCamera selects a camera with
        /// the new facing.
        /// </summary>
        public override void SetFacing(CameraFacing facing)
        {
            if (_facing == facing)
            {
                return;
            }
            _facing = facing;
            if (IsCameraOpened())
            {
                Stop();
                Start();
            }
        }

        public override CameraFacing GetFacing()
        {
            return _facing;
        }

        public override ImmutableSortedSet<AspectRatio> GetSupportedAspectRatios()
        {
            // Keeps only ratios that have both a preview size and a picture size.
            var ratios = _preview_resolutions;
            foreach (var ratio in ratios.GetRatios())
            {
                if (_picture_resolutions.GetResolutions(ratio) == null)
                {
                    ratios.Remove(ratio);
                }
            }
            return ImmutableSortedSet.ToImmutableSortedSet(ratios.GetRatios());
        }

        /// <summary>
        /// While closed the ratio is only stored and true returned; _adjustCameraParameters
        /// replaces it on open if it has no preview sizes. While open, an unsupported new ratio
        /// throws, a supported one is applied, and an unchanged ratio returns false.
        /// </summary>
        public override bool SetAspectRatio(AspectRatio ratio, bool isInitializing)
        {
            if (!this.IsCameraOpened())
            {
                _aspect_ratio = ratio;
                return true;
            }
            else if (_aspect_ratio != ratio)
            {
                var supported_sizes = _preview_resolutions.GetResolutions(ratio);
                if (supported_sizes == null)
                {
                    throw new System.InvalidOperationException($"{ratio} is not supported");
                }
                else
                {
                    _aspect_ratio = ratio;
                    this._adjustCameraParameters();
                    return true;
                }
            }
            return false;
        }

        public override AspectRatio GetAspectRatio()
        {
            return _aspect_ratio;
        }

        public override void SetAutoFocus(bool autoFocus)
        {
            if (_autofocus == autoFocus)
            {
                return;
            }
            // _setAutoFocusInternal returns true only for an open camera, so SetParameters is
            // reached only then; while closed the request is just remembered.
            if (this._setAutoFocusInternal(autoFocus))
            {
                _camera.SetParameters(_camera_parameters);
            }
        }

        public override bool GetAutoFocus()
        {
            if (!IsCameraOpened())
            {
                return _autofocus;
            }
            // True only for focus modes containing "continuous", such as continuous-picture; fixed
            // or infinity give false.
            var focus_mode = _camera_parameters.FocusMode;
            return focus_mode != null && focus_mode.Contains("continuous");
        }

        public override void SetFlash(CameraFlash flash)
        {
            if (flash == _flash)
            {
                return;
            }
            if (this._setFlashInternal(flash))
            {
                _camera.SetParameters(_camera_parameters);
            }
        }

        /// <summary>
        /// Maps the flash enum to the legacy parameter strings; any unlisted value falls back to
        /// off.
        /// </summary>
        public static string GetFlashMode(CameraFlash flash_mode)
        {
            switch (flash_mode)
            {
                case CameraFlash.Off:
                    return Camera.Parameters.FlashModeOff;
                case CameraFlash.On:
                    return Camera.Parameters.FlashModeOn;
                case CameraFlash.Torch:
                    return Camera.Parameters.FlashModeTorch;
                case CameraFlash.Auto:
                    return Camera.Parameters.FlashModeAuto;
                case CameraFlash.RedEye:
                    return Camera.Parameters.FlashModeRedEye;
                default:
                    return Camera.Parameters.FlashModeOff;
            }
        }

        public override CameraFlash GetFlash()
        {
            return _flash;
        }

        public override void TakePicture()
        {
            if (!IsCameraOpened())
            {
                throw new InvalidOperationException("Camera is not ready. Call start() before takePicture().");
            }

            // With continuous focus active, a one-shot focus runs first and the picture is taken
            // from its callback, whether or not focusing succeeded.
            if (GetAutoFocus())
            {
                _camera.CancelAutoFocus();
                _camera.AutoFocus(new CameraAutoFocusCallback((e) =>
                {
                    this._takePictureInternal();
                }));
            }
            else
            {
                this._takePictureInternal();
            }
        }

        private void _takePictureInternal()
        {
            // Stops frame delivery for the capture; the thread is restarted in the picture
            // callback or, on an exception, in the catch block.
            this._stopBackgroundThread();

            try
            {
                // GetAndSet returns the previous value, so if a capture is already running this
                // call takes no picture.
                if (!this._isPictureCaptureInProgress.GetAndSet(true))
                {
                    // The shutter callback raises the focus-locked callback; the raw and postview
                    // callbacks are not requested.
                    _camera.TakePicture(new CameraShutterCallback(() =>
                    {
                        if (_callback_focus_locked != null)
                        {
                            this._callback_focus_locked?.Invoke();
                        }
                    }), null, null, new CameraPictureCallback((e) =>
                    {
                        int rotation = this.GetRotationDegrees();
                        var (data, camera) = e;
                        // Cleared before the picture is delivered so frames may resume once the
                        // thread restarts below.
                        _isPictureCaptureInProgress.Set(false);
                        this._sendPictureTaken(data, rotation);
                        camera.CancelAutoFocus();
                        // The legacy API stops the preview after takePicture, so it is restarted
                        // here.
                        camera.StartPreview();
                        this._startBackgroundThread();
                    }));
                }
            }
            catch (System.Exception e)
            {
                Log.Error(e);
                _isPictureCaptureInProgress.Set(false);
                this._startBackgroundThread();
            }
        }

        /// <summary>
        /// Stores the orientation and, when the camera is open, writes it unchanged as the JPEG
        /// rotation while the preview display orientation goes through _calcDisplayOrientation; if
        /// the camera is closed, _openCamera applies it later.
        /// </summary>
        public override void SetDisplayOrientation(int orientation)
        {
            try
            {
                if (_display_orientation == orientation)
                {
                    return;
                }
                _display_orientation = orientation;
                if (this.IsCameraOpened())
                {
                    _camera_parameters.SetRotation(orientation);
                    _camera.SetParameters(_camera_parameters);
                    _camera.SetDisplayOrientation(this._calcDisplayOrientation(orientation));
                }
            }
            catch (System.Exception e)
            {
                Log.Error(e);
            }
        }

        /// <summary>
        /// Sensor mounting angle from the CameraInfo last filled by chooseCamera.
        /// </summary>
        public override int GetCameraDefaultOrientation()
        {
            if (_camera_info != null)
            {
                return _camera_info.Orientation;
            }
            return 0;
        }


        /// <summary>
        /// Takes the first camera whose facing matches _facing by integer value; after a match
        /// _camera_info holds that camera's info, which the orientation calculations rely on.
        /// </summary>
        private void chooseCamera()
        {
            for (int i = 0, count = Android.Hardware.Camera.NumberOfCameras; i < count; i++)
            {
                Android.Hardware.Camera.GetCameraInfo(i, _camera_info);
                if ((int)_camera_info.Facing == (int)this._facing)
                {
                    _camera_id = i;
                    return;
                }
            }
            // No matching camera: the failure is logged and -1 is kept as the id.
            _camera_id = Api14_Camera1.INVALID_CAMERA_ID;
            Log.Fatal("Cannot find suitable camera.");
        }

        private void _openCamera()
        {
            try
            {
                // Reopening releases the previous camera first.
                if (_camera != null)
                {
                    _releaseCamera();
                }
                _camera = Camera.Open(_camera_id);
                _camera_parameters = _camera.GetParameters();
                _camera_parameters.JpegQuality = 80;

                // Each camera reports its own sizes, so the maps are cleared before refilling.
                _preview_resolutions.Clear();
                foreach (var size in _camera_parameters.SupportedPreviewSizes)
                {
                    _preview_resolutions.Add(new Resolution(size.Width, size.Height));
                }

                _picture_resolutions.Clear();
                foreach (var size in _camera_parameters.SupportedPictureSizes)
                {
                    _picture_resolutions.Add(new Resolution(size.Width, size.Height));
                }

                Log.Information($"Resulting Picture Resolutions: {_picture_resolutions}");
                Log.Information($"Resulting Preview Resolutions: {_preview_resolutions}");

                // Parameters are applied first, then the preview display orientation from the
                // stored screen orientation.
                this._adjustCameraParameters();
                _camera.SetDisplayOrientation(this._calcDisplayOrientation(this._display_orientation));
            }
            catch (System.Exception e)
            {
                Log.Error(e);
                Dialogs.OpenMessageBox(_window_context, e);
            }
        }

        /// <summary>
        /// Returns DEFAULT_ASPECT_RATIO if the preview map has it, otherwise the last ratio
        /// enumerated, or default(AspectRatio) for an empty map.
        /// </summary>
        private AspectRatio _chooseAspectRatio()
        {
            var ratio = default(AspectRatio);
            foreach (var r in _preview_resolutions.GetRatios())
            {
                ratio = r;
                if (r == Constants.DEFAULT_ASPECT_RATIO)
                {
                    return r;
                }
            }
            return ratio;
        }

        private void _adjustCameraParameters()
        {
            try
            {
                // A stored ratio with no preview sizes, for example one set while closed, is
                // replaced by _chooseAspectRatio.
                var resolutions = _preview_resolutions.GetResolutions(_aspect_ratio);
                if (resolutions == null)
                {
                    _aspect_ratio = this._chooseAspectRatio();
                    resolutions = _preview_resolutions.GetResolutions(_aspect_ratio);
                }

                _preview_size_selected = this._findBestPreviewResolution(resolutions);

                var pictureResolutions = _picture_resolutions.GetResolutions(_aspect_ratio);
                _picture_size_selected = this._findBestPictureResolution(pictureResolutions);

                // The preview is stopped while its size is changed and restarted after
                // SetParameters.
                if (_is_showing_preview)
                {
                    _camera.StopPreview();
                }

                _camera_parameters.SetPreviewSize(_preview_size_selected.Width, _preview_size_selected.Height);
                _camera_parameters.SetPictureSize(_picture_size_selected.Width, _picture_size_selected.Height);
                _camera_parameters.SetRotation(_display_orientation);
                // Cached focus and flash are written into the same parameters so a single
                // SetParameters applies everything; their return values are not needed here.
                this._setAutoFocusInternal(_autofocus);
                this._setFlashInternal(_flash);
                _camera.SetParameters(_camera_parameters);

                if (_is_showing_preview)
                {
                    _camera.StartPreview();
                }
            }
            catch (System.Exception e)
            {
                Log.Error(e);
            }
        }

        /// <summary>
        /// Before the view has a surface, the first entry of the sorted set is used. Otherwise
        /// returns the first size at least as large as the view in both dimensions, or the last
        /// size enumerated if none is. In a landscape orientation the view's width and height are
        /// swapped first, so at 90 degrees a 1920x1080 view is compared as 1080 wide and 1920 high.
        /// </summary>
        private Resolution _findBestPreviewResolution(ImmutableSortedSet<Resolution> resolutions)
        {
            if (!this._preview.IsReady())
                return resolutions.First();

            int de_width, de_height;
            var dtw = _preview.Width;
            var dth = _preview.Height;
            if (this._isLandscape(_display_orientation))
            {
                de_width = dth;
                de_height = dtw;
            }
            else
            {
                de_width = dtw;
                de_height = dth;
            }

            Resolution bestRes = default(Resolution);
            foreach (Resolution r in resolutions)
            {
                if (de_width <= r.Width && de_height <= r.Height)
                {
                    return r;
                }
                else
                {
                    bestRes = r;
                }
            }
            return bestRes;
        }

        private void _releaseCamera()
        {
            if (_camera != null)
            {
                // The frame callback is removed before Release so no frame arrives for a released
                // camera.
                _camera.SetPreviewCallback(null);
                _camera.Release();
                _camera = null;
            }
        }

        /// <summary>
        /// Front cameras are mirrored, so the sum is negated: sensor 270, screen 90 gives (360 - 0)
        /// % 360 = 0. Back cameras subtract: sensor 90, screen 270 gives (90 - 270 + 360) % 360 =
        /// 180.
        /// </summary>
        private int _calcDisplayOrientation(int screenOrientationDegrees)
        {
            if (this._camera_info.Facing == Android.Hardware.CameraFacing.Front)
            {
                return (360 - (this._camera_info.Orientation + screenOrientationDegrees) % 360) % 360;
            }
            else
            {
                return (this._camera_info.Orientation - screenOrientationDegrees + 360) % 360;
            }
        }

        /// <summary>
        /// Front: sensor 270, screen 90 gives 0. Back adds 180 in landscape: sensor 90, screen 90
        /// gives (90 + 90 + 180) % 360 = 0.
        /// </summary>
        private int _calcCameraRotation(int screenOrientationDegrees)
        {
            if (_camera_info.Facing == Android.Hardware.CameraFacing.Front)
            {
                return (_camera_info.Orientation + screenOrientationDegrees) % 360;
            }
            else
            {
                var landscapeFlip = this._isLandscape(screenOrientationDegrees) ? 180 : 0;
                return (this._camera_info.Orientation + screenOrientationDegrees + landscapeFlip) % 360;
            }
        }

        /// <summary>
        /// Only the two exact landscape constants count; any other angle is treated as portrait.
        /// </summary>
        private bool _isLandscape(int orientationDegrees)
        {
            return (orientationDegrees == Constants.LANDSCAPE_90 || orientationDegrees == Constants.LANDSCAPE_270);
        }

        /// <summary>
        /// Stores the request and, on an open camera, picks continuous-picture if requested and
        /// supported, else fixed, else infinity, else the first supported mode, leaving the mode
        /// unchanged if the list is empty. Returns true for any open camera without an exception;
        /// it never calls SetParameters itself.
        /// </summary>
        private bool _setAutoFocusInternal(bool autoFocus)
        {
            try
            {
                _autofocus = autoFocus;
                if (this.IsCameraOpened())
                {
                    // A null list of focus modes is treated as empty.
                    string[] supportedModes = _camera_parameters.SupportedFocusModes?.ToArray() ?? new string[] { };
                    if (autoFocus && supportedModes.Contains(Camera.Parameters.FocusModeContinuousPicture))
                    {
                        _camera_parameters.FocusMode = Camera.Parameters.FocusModeContinuousPicture;
                    }
                    else if (supportedModes.Contains(Camera.Parameters.FocusModeFixed))
                    {
                        _camera_parameters.FocusMode = Camera.Parameters.FocusModeFixed;
                    }
                    else if (supportedModes.Contains(Camera.Parameters.FocusModeInfinity))
                    {
                        _camera_parameters.FocusMode = Camera.Parameters.FocusModeInfinity;
                    }
                    else if (supportedModes.Length > 0)
                    {
                        _camera_parameters.FocusMode = supportedModes.First();
                    }
                    return true;
                }
                return false;
            }
            catch (System.Exception e)
            {
                Log.Error(e);
                return false;
            }
        }

        /// <summary>
        /// While closed the flash is only recorded and false returned. While open, a supported mode
        /// is set; otherwise, if the current mode is unsupported too or the camera reports no flash
        /// modes, flash is forced off. For example, a camera that reports no modes turns every
        /// request into Off and returns true; an unsupported request while the current mode is
        /// still supported returns false and changes nothing.
        /// </summary>
        private bool _setFlashInternal(CameraFlash flash)
        {
            try
            {
                if (this.IsCameraOpened())
                {
                    var modes = _camera_parameters.SupportedFlashModes?.ToArray();
                    var mode = Api14_Camera1.GetFlashMode(flash);
                    if (modes != null && modes.Contains(mode))
                    {
                        _camera_parameters.FlashMode = mode;
                        _flash = flash;
                        return true;
                    }

                    var currentMode = Api14_Camera1.GetFlashMode(_flash);
                    if (modes == null || !modes.Contains(currentMode))
                    {
                        _camera_parameters.FlashMode = Camera.Parameters.FlashModeOff;
                        _flash = CameraFlash.Off;
                        return true;
                    }
                    return false;
                }
                else
                {
                    _flash = flash;
                    return false;
                }
            }
            catch (System.Exception e)
            {
                Log.Error(e);
                return false;
            }
        }

        /// <summary>
        /// A new thread is created on every start, and the handler is bound to its looper.
        /// </summary>
        private void _startBackgroundThread()
        {
            _frame_thread = new HandlerThread("CameraFrameBackground");
            _frame_thread.Start();
            _frame_handler = new Handler(_frame_thread.Looper);
        }

        /// <summary>
        /// Quit ends the looper and Join waits for the thread to finish; nulling the handler makes
        /// the preview callback drop frames.
        /// </summary>
        private void _stopBackgroundThread()
        {
            try
            {
                if (_frame_thread != null)
                {
                    _frame_thread.Quit();
                }
                if (_frame_thread != null)
                {
                    _frame_thread.Join();
                }
                _frame_thread = null;
                _frame_handler = null;
            }
            catch (InterruptedException e)
            {
                Log.Fatal(e);
            }
        }

        /// <summary>
        /// The first event of a pinch only records the finger spacing. After that, each change in
        /// spacing of at least pixelsPerOneZoomLevel moves the zoom by maxZoom / 30 + 1 steps, e.g.
        /// 4 when maxZoom is 99, capped at maxZoom when zooming in and kept at or above 1 when
        /// zooming out: from level 2 a step of 4 becomes 1, giving level 1. The reference spacing
        /// only moves when a step is applied, so small finger movements add up. Parameters are read
        /// fresh from the camera, and any exception, including a closed camera, returns false.
        /// </summary>
        public override bool Zoom(MotionEvent e)
        {
            try
            {
                var parameters = _camera.GetParameters();
                var maxZoom = parameters.MaxZoom;
                var zoomLevel = parameters.Zoom;
                var newSpacing = getFingerSpacing(e);

                if (_zoom_distance == null)
                {
                    _zoom_distance = newSpacing;
                    return true;
                }
                var needUpdate = false;
                var zoomStep = maxZoom / 30 + 1;
                float? distance = newSpacing - _zoom_distance;
                if (distance >= pixelsPerOneZoomLevel)
                {
                    if (zoomLevel < maxZoom)
                    {
                        if (zoomLevel + zoomStep > maxZoom) zoomStep = maxZoom - zoomLevel;
                        zoomLevel += zoomStep;
                    }
                    needUpdate = true;
                }
                else if ((_zoom_distance - newSpacing) >= pixelsPerOneZoomLevel)
                {
                    if (zoomLevel > 0)
                    {
                        if (zoomLevel - zoomStep < 1) zoomStep = zoomLevel - 1;
                        zoomLevel -= zoomStep;
                    }
                    needUpdate = true;
                }

                if (needUpdate)
                {
                    _zoom_distance = newSpacing;
                    parameters.Zoom = zoomLevel;
                    _camera.SetParameters(parameters);
                }
                return true;
            }
            catch (System.Exception ex)
            {
                Log.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Clears the reference spacing so the next pinch starts from its own first event.
        /// </summary>
        public override void OnPinchFingerUp()
        {
            _zoom_distance = null;
        }
    }
}
