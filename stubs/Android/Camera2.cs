// Stand-in for Mono.Android's Android.Hardware.Camera2 (camera manager, device, capture session,
// requests and results, their constants), Android.Hardware.Camera2.Params (stream configuration),
// Android.Media's ImageReader/Image and AndroidX.Core.OS's parcelable creator. This machine has no
// camera: the CameraManager lists no camera ids, and asking it for one fails the way Android does
// (IllegalArgumentException), so no device, session or image is ever produced here.
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Views;

namespace Android.Hardware.Camera2
{
    public enum CameraError { CameraInUse = 1, MaxCamerasInUse = 2, CameraDisabled = 3, CameraDevice = 4, CameraService = 5 }
    public enum CameraTemplate { Preview = 1, StillCapture = 2, Record = 3 }
    public enum LensFacing { Front = 0, Back = 1, External = 2 }
    public enum InfoSupportedHardwareLevel { Limited = 0, Full = 1, Legacy = 2, Level3 = 3 }
    public enum ControlAEMode { Off = 0, On = 1, AutoFlash = 2, AlwaysFlash = 3, AutoFlashRedeye = 4 }
    public enum ControlAFMode { Off = 0, Auto = 1, Macro = 2, ContinuousVideo = 3, ContinuousPicture = 4 }
    public enum ControlAFTrigger { Idle = 0, Start = 1, Cancel = 2 }
    public enum ControlAFState { Inactive = 0, PassiveScan = 1, PassiveFocused = 2, ActiveScan = 3, FocusedLocked = 4, NotFocusedLocked = 5 }
    public enum ControlAEState { Inactive = 0, Searching = 1, Converged = 2, Locked = 3, FlashRequired = 4, Precapture = 5 }
    public enum ControlAEPrecaptureTrigger { Idle = 0, Start = 1, Cancel = 2 }
    public enum FlashMode { Off = 0, Single = 1, Torch = 2 }

    public class CameraAccessException : Java.Lang.Exception
    {
        public CameraAccessException(string message) : base(message) { }
    }

    public class CameraManager : Java.Lang.Object
    {
        public string[] GetCameraIdList() => Array.Empty<string>();

        public CameraCharacteristics GetCameraCharacteristics(string camera_id)
            => throw new Java.Lang.IllegalArgumentException("Camera " + camera_id + " does not exist");

        public void OpenCamera(string camera_id, CameraDevice.StateCallback callback, Handler handler)
            => throw new Java.Lang.IllegalArgumentException("Camera " + camera_id + " does not exist");
    }

    public sealed class CameraCharacteristics : Java.Lang.Object
    {
        private CameraCharacteristics()
        {
        }

        public sealed class Key : Java.Lang.Object
        {
            internal Key(string name) => Name = name;
            public string Name { get; }
        }

        public static readonly Key ControlAfAvailableModes = new Key("android.control.afAvailableModes");
        public static readonly Key InfoSupportedHardwareLevel = new Key("android.info.supportedHardwareLevel");
        public static readonly Key LensFacing = new Key("android.lens.facing");
        public static readonly Key ScalerAvailableMaxDigitalZoom = new Key("android.scaler.availableMaxDigitalZoom");
        public static readonly Key ScalerStreamConfigurationMap = new Key("android.scaler.streamConfigurationMap");
        public static readonly Key SensorInfoActiveArraySize = new Key("android.sensor.info.activeArraySize");
        public static readonly Key SensorOrientation = new Key("android.sensor.orientation");

        /// <summary>Only the manager makes characteristics, of a camera it lists: none here.</summary>
        public Java.Lang.Object Get(Key key) => null;
    }

    public abstract class CameraDevice : Java.Lang.Object
    {
        public abstract string Id { get; }
        public abstract void Close();
        public abstract CaptureRequest.Builder CreateCaptureRequest(CameraTemplate template);
        public abstract void CreateCaptureSession(IList<Surface> outputs, CameraCaptureSession.StateCallback callback, Handler handler);

        public abstract class StateCallback : Java.Lang.Object
        {
            public abstract void OnOpened(CameraDevice camera);
            public abstract void OnDisconnected(CameraDevice camera);
            public abstract void OnError(CameraDevice camera, [Android.Runtime.GeneratedEnum] CameraError error);
            public virtual void OnClosed(CameraDevice camera) { }
        }
    }

    public abstract class CameraCaptureSession : Java.Lang.Object
    {
        public abstract void Close();
        public abstract int Capture(CaptureRequest request, CaptureCallback listener, Handler handler);
        public abstract int SetRepeatingRequest(CaptureRequest request, CaptureCallback listener, Handler handler);
        public abstract void StopRepeating();

        public abstract class StateCallback : Java.Lang.Object
        {
            public abstract void OnConfigured(CameraCaptureSession session);
            public abstract void OnConfigureFailed(CameraCaptureSession session);
            public virtual void OnClosed(CameraCaptureSession session) { }
        }

        public abstract class CaptureCallback : Java.Lang.Object
        {
            public virtual void OnCaptureProgressed(CameraCaptureSession session, CaptureRequest request, CaptureResult partial_result) { }
            public virtual void OnCaptureCompleted(CameraCaptureSession session, CaptureRequest request, TotalCaptureResult result) { }
        }
    }

    public sealed class CaptureRequest : Java.Lang.Object
    {
        private CaptureRequest()
        {
        }

        public sealed class Key : Java.Lang.Object
        {
            internal Key(string name) => Name = name;
            public string Name { get; }
        }

        public static readonly Key ControlAeMode = new Key("android.control.aeMode");
        public static readonly Key ControlAePrecaptureTrigger = new Key("android.control.aePrecaptureTrigger");
        public static readonly Key ControlAfMode = new Key("android.control.afMode");
        public static readonly Key ControlAfTrigger = new Key("android.control.afTrigger");
        public static readonly Key FlashMode = new Key("android.flash.mode");
        public static readonly Key JpegQuality = new Key("android.jpeg.quality");
        public static readonly Key ScalerCropRegion = new Key("android.scaler.cropRegion");

        /// <summary>The settings of a request, as the device builds it.</summary>
        public sealed class Builder : Java.Lang.Object
        {
            private readonly Dictionary<Key, object> _values = new Dictionary<Key, object>();

            public void Set(Key key, object value) => _values[key] = value;
            public object Get(Key key) => _values.TryGetValue(key, out var value) ? value : null;
            public void AddTarget(Surface output_target) { }
            public CaptureRequest Build() => new CaptureRequest();
        }
    }

    public class CaptureResult : Java.Lang.Object
    {
        public sealed class Key : Java.Lang.Object
        {
            internal Key(string name) => Name = name;
            public string Name { get; }
        }

        public static readonly Key ControlAeState = new Key("android.control.aeState");
        public static readonly Key ControlAfState = new Key("android.control.afState");

        /// <summary>Results come from a capture session only: none here.</summary>
        public Java.Lang.Object Get(Key key) => null;
    }

    public class TotalCaptureResult : CaptureResult
    {
    }
}

namespace Android.Hardware.Camera2.Params
{
    public sealed class StreamConfigurationMap : Java.Lang.Object
    {
        private StreamConfigurationMap()
        {
        }

        public Android.Util.Size[] GetOutputSizes(int format) => Array.Empty<Android.Util.Size>();
        public Android.Util.Size[] GetOutputSizes(Java.Lang.Class klass) => Array.Empty<Android.Util.Size>();
        public Android.Util.Size[] GetHighResolutionOutputSizes(int format) => Array.Empty<Android.Util.Size>();
    }
}

namespace Android.Media
{
    /// <summary>Receives the images a camera session renders into its surface; no camera renders here.</summary>
    public class ImageReader : Java.Lang.Object
    {
        private ImageReader(int width, int height, Android.Graphics.ImageFormatType format, int max_images)
        {
            Width = width;
            Height = height;
        }

        public static ImageReader NewInstance(int width, int height, Android.Graphics.ImageFormatType format, int max_images)
            => new ImageReader(width, height, format, max_images);

        public int Width { get; }
        public int Height { get; }
        public Surface Surface { get; } = new Surface(null);

        public void SetOnImageAvailableListener(IOnImageAvailableListener listener, Handler handler) { }

        /// <summary>The next image in the queue, null when none is available (as on Android).</summary>
        public Image AcquireNextImage() => null;

        public void Close() { }

        public interface IOnImageAvailableListener
        {
            void OnImageAvailable(ImageReader reader);
        }
    }

    public abstract class Image : Java.Lang.Object
    {
        public abstract int Width { get; }
        public abstract int Height { get; }
        public abstract Plane[] GetPlanes();
        public abstract void Close();

        public abstract class Plane : Java.Lang.Object
        {
            public abstract Java.Nio.ByteBuffer Buffer { get; }
            public abstract int PixelStride { get; }
            public abstract int RowStride { get; }
        }
    }
}

namespace Java.Lang
{
    public static class ObjectArrayExtensions
    {
        /// <summary>Object.ToArray&lt;T&gt;(): the items of a Java array object. No Java VM runs here, so
        /// no Java array object exists: null stays null.</summary>
        public static T[] ToArray<T>(this Object value)
            => value == null ? null : throw new InvalidCastException(value.GetType() + " is not a Java array");
    }
}
