using System;
using Android.Content;
using Android.Views;

namespace ALVITIA.PlatformAndroid.Extensions.CameraView
{
    /// <summary>
    /// Tells the camera view how its display is rotated (0, 90, 180 or 270 degrees): once when
    /// enabled, then each time the device's turning changes the display's rotation.
    /// </summary>
    public sealed class DisplayOrientationDetector
    {
        private readonly DeviceOrientation _device_orientation;

        private Display _display;

        private int _last_known_display_orientation;

        public DisplayOrientationDetector(Context context)
        {
            _device_orientation = new DeviceOrientation(context);
        }

        public Action<int> HandleDisplayOrientationChanged { get; set; }

        public void Enable(Display display)
        {
            _display = display;
            _device_orientation.StartListening(_ => _checkDisplayRotation());
            // The current rotation is reported at once, before the device turns.
            _dispatchDisplayOrientationChanged(_degreesOf(display.Rotation));
        }

        public void Disable()
        {
            _device_orientation.StopListening();
            _display = null;
        }

        public int GetLastKnownDisplayOrientation()
        {
            return _last_known_display_orientation;
        }

        private void _checkDisplayRotation()
        {
            var display = _display;
            if (display == null)
            {
                return;
            }
            var degrees = _degreesOf(display.Rotation);
            if (degrees != _last_known_display_orientation)
            {
                _dispatchDisplayOrientationChanged(degrees);
            }
        }

        private void _dispatchDisplayOrientationChanged(int display_orientation)
        {
            _last_known_display_orientation = display_orientation;
            HandleDisplayOrientationChanged?.Invoke(display_orientation);
        }

        private static int _degreesOf(SurfaceOrientation rotation)
        {
            switch (rotation)
            {
                case SurfaceOrientation.Rotation90:
                    return 90;
                case SurfaceOrientation.Rotation180:
                    return 180;
                case SurfaceOrientation.Rotation270:
                    return 270;
                default:
                    return 0;
            }
        }
    }
}
