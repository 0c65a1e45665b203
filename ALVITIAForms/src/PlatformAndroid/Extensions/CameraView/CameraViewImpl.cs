using System;
using System.Collections.Immutable;
using System.Linq;
using Android.Content;
using Android.Views;
using ALVITIA.Forms;

namespace ALVITIA.PlatformAndroid.Extensions.CameraView
{
    /// <summary>
    /// A camera view's camera on one Android camera API (Api14_Camera1, Api21_Camera2): opens and
    /// closes the camera, draws its preview into the PreviewImpl and hands pictures, focus lock and
    /// preview frames to the view's callbacks, with the rotation that shows them upright.
    /// </summary>
    public abstract class CameraViewImpl
    {
        protected readonly IWindowContext _window_context;

        protected readonly PreviewImpl _preview;

        protected readonly ICameraViewCallbacks _callbacks;

        /// <summary>
        /// How the device is held; the implementations listen between Start and Stop.
        /// </summary>
        protected readonly DeviceOrientation _orientation;

        protected readonly Action<int> _orientation_listener;

        private int _device_orientation;

        protected Resolution _preview_size_selected;

        protected Resolution _picture_size_selected;

        /// <summary>
        /// Change of the distance between two fingers, in pixels, that zooms one step.
        /// </summary>
        protected int pixelsPerOneZoomLevel = 80;

        protected CameraViewImpl(IWindowContext window_context, PreviewImpl preview, Context context, ICameraViewCallbacks callbacks)
        {
            _window_context = window_context;
            _preview = preview;
            _callbacks = callbacks;
            _orientation = new DeviceOrientation(context);
            _orientation_listener = degrees => _device_orientation = degrees;
        }

        protected OnFrameDelegate _callback_frame => _callbacks.HandleFrame;

        protected OnFocusLockedDelegate _callback_focus_locked => _callbacks.HandleFocusLocked;

        public View GetView()
        {
            return _preview.GetView();
        }

        public abstract bool Start();

        public abstract void Stop();

        public abstract bool IsCameraOpened();

        public abstract void SetFacing(CameraFacing facing);

        public abstract CameraFacing GetFacing();

        public abstract ImmutableSortedSet<AspectRatio> GetSupportedAspectRatios();

        /// <summary>
        /// True when the ratio was taken (the view then lays itself out again).
        /// </summary>
        public abstract bool SetAspectRatio(AspectRatio ratio, bool isInitializing);

        public abstract AspectRatio GetAspectRatio();

        public abstract void SetAutoFocus(bool autoFocus);

        public abstract bool GetAutoFocus();

        public abstract void SetFlash(CameraFlash flash);

        public abstract CameraFlash GetFlash();

        public abstract void TakePicture();

        public abstract void SetDisplayOrientation(int displayOrientation);

        /// <summary>
        /// Clockwise angle of the camera sensor to the device's natural orientation.
        /// </summary>
        public abstract int GetCameraDefaultOrientation();

        /// <summary>
        /// One move of a two-finger pinch.
        /// </summary>
        public abstract bool Zoom(MotionEvent e);

        public abstract void OnPinchFingerUp();

        public Resolution GetPreviewResolution()
        {
            return _preview_size_selected;
        }

        public Resolution GetPictureResolution()
        {
            return _picture_size_selected;
        }

        public void SetPixelsPerOneZoomLevel(int pixels)
        {
            pixelsPerOneZoomLevel = pixels;
        }

        /// <summary>
        /// Clockwise rotation that shows the camera's image upright as the device is held now: the
        /// sensor's angle plus the device's rotation (rounded to a quarter turn), minus it for the
        /// mirrored front camera.
        /// </summary>
        public int GetRotationDegrees()
        {
            var device_rotation = (_device_orientation + 45) / 90 * 90 % 360;
            var sensor_orientation = GetCameraDefaultOrientation();
            if (GetFacing() == CameraFacing.Front)
            {
                return (sensor_orientation - device_rotation + 360) % 360;
            }
            return (sensor_orientation + device_rotation) % 360;
        }

        protected void _sendPictureTaken(byte[] data, int rotation_degrees)
        {
            _callbacks.HandlePictureTaken?.Invoke(data, rotation_degrees);
        }

        /// <summary>
        /// The largest picture size of the ratio's sizes (sorted smallest first).
        /// </summary>
        protected Resolution _findBestPictureResolution(ImmutableSortedSet<Resolution> resolutions)
        {
            return resolutions.Last();
        }

        /// <summary>
        /// Distance in pixels between the first two fingers.
        /// </summary>
        protected float getFingerSpacing(MotionEvent e)
        {
            var x = e.GetX(0) - e.GetX(1);
            var y = e.GetY(0) - e.GetY(1);
            return (float)Math.Sqrt(x * x + y * y);
        }
    }
}
