/*
 * Wraps .NET delegates as Java objects that implement the legacy Android Camera callback
 * interfaces, so the camera can call back into managed code. Each callback forwards its arguments
 * to an optional action, and nothing happens when the action is null. Callbacks with several
 * arguments bundle them into one tuple, so a single Action<T> can receive them. Nullable Java
 * arguments are passed on with the null-forgiving operator.
 */
using System;
using Android.Hardware;
using Java.Lang;

namespace ALVITIA.PlatformAndroid.Extensions.CameraView
{
    /// <summary>
    /// Base class for camera callbacks with actions. 
    /// </summary>
    public abstract class BaseCallback : Java.Lang.Object
    {
        /// <summary>
        /// Optional; a null action turns the callback into a no-op.
        /// </summary>
        protected readonly Action? _action;

        protected BaseCallback(Action? action)
        {
            _action = action;
        }
    }

    /// <summary>
    /// Base class for camera callbacks with actions with parameters.
    /// </summary>
    /// <typeparam name="T">Type of the value passed to the action.</typeparam>
    public abstract class BaseCallback<T> : Java.Lang.Object
    {
        /// <summary>
        /// Receives all callback arguments as one value, a tuple in the camera callbacks below.
        /// </summary>
        protected readonly Action<T>? _action;

        protected BaseCallback(Action<T>? action)
        {
            _action = action;
        }
    }

    /// <summary>
    /// Auto focus callback.
    /// </summary>
    public sealed class CameraAutoFocusCallback : BaseCallback<(bool success, Camera camera)>, Camera.IAutoFocusCallback
    {
        public CameraAutoFocusCallback(Action<(bool success, Camera camera)>? action): base(action)
        {
        }

        void Camera.IAutoFocusCallback.OnAutoFocus(bool success, Camera? camera)
        {
            // The ! only silences the compiler's nullability warning, so a null camera from Java
            // still reaches the action.
            _action?.Invoke((success, camera!));
        }
    }

    /// <summary>
    /// Shutter callback.
    /// </summary>
    public sealed class CameraShutterCallback : BaseCallback, Camera.IShutterCallback
    {
        public CameraShutterCallback(Action? action) : base(action)
        {
        }

        void Camera.IShutterCallback.OnShutter()
        {
            _action?.Invoke();
        }
    }

    /// <summary>
    /// Picture callback.
    /// </summary>
    public sealed class CameraPictureCallback : BaseCallback<(byte[] data, Camera camera)>, Camera.IPictureCallback
    {
        public CameraPictureCallback(Action<(byte[] data, Camera camera)>? action) : base(action)
        {
        }

        void Camera.IPictureCallback.OnPictureTaken(byte[]? data, Camera? camera)
        {
            // As with autofocus, data and camera are forwarded as they arrive, possibly null,
            // despite the non-nullable tuple types.
            _action?.Invoke((data!, camera!));
        }
    }

    /// <summary>
    /// Preview callback.
    /// </summary>
    public sealed class CameraPreviewCallback : BaseCallback<(byte[] data, Camera camera)>, Camera.IPreviewCallback
    {
        public CameraPreviewCallback(Action<(byte[] data, Camera camera)>? action) : base(action)
        {
        }

        void Camera.IPreviewCallback.OnPreviewFrame(byte[]? data, Camera? camera)
        {
            _action?.Invoke((data!, camera!));
        }
    }
}
