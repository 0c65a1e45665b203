using System;
using Android.Content;
using Android.Views;

namespace ALVITIA.PlatformAndroid.Extensions.CameraView
{
    /// <summary>
    /// Follows how the device is held, with the orientation sensor: while listening, the listener
    /// gets the device's clockwise rotation from its natural position, 0 to 359 degrees.
    /// Nothing is reported where the device has no such sensor.
    /// </summary>
    public sealed class DeviceOrientation : OrientationEventListener
    {
        private Action<int> _listener;

        public DeviceOrientation(Context context) : base(context)
        {
        }

        public void StartListening(Action<int> listener)
        {
            _listener = listener;
            if (CanDetectOrientation())
            {
                Enable();
            }
        }

        public void StopListening()
        {
            Disable();
            _listener = null;
        }

        public override void OnOrientationChanged(int orientation)
        {
            // Lying flat, the sensor cannot tell a rotation.
            if (orientation != OrientationUnknown)
            {
                _listener?.Invoke(orientation);
            }
        }
    }
}
