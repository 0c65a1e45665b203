// Stand-in for Mono.Android's Android.Hardware.Camera (the old camera API: camera list, parameters,
// callbacks). This machine has no camera: NumberOfCameras is 0 and opening a camera fails the way
// Android fails it (a RuntimeException), so no Camera object and no image ever exist here.
using System;
using System.Collections.Generic;

namespace Android.Hardware
{
    public enum CameraFacing { Back = 0, Front = 1 }

    public class Camera : Java.Lang.Object
    {
        private Parameters _parameters = new Parameters();

        private Camera()
        {
        }

        public static int NumberOfCameras => 0;

        public static void GetCameraInfo(int camera_id, CameraInfo camera_info)
        {
            if (camera_id < 0 || camera_id >= NumberOfCameras)
                throw new Java.Lang.RuntimeException("Unknown camera ID");
        }

        public static Camera Open(int camera_id)
        {
            if (camera_id < 0 || camera_id >= NumberOfCameras)
                throw new Java.Lang.RuntimeException("Fail to connect to camera service");
            return new Camera();
        }

        public Parameters GetParameters() => _parameters;
        public void SetParameters(Parameters parameters) => _parameters = parameters;
        public void SetPreviewDisplay(Android.Views.ISurfaceHolder holder) { }
        public void SetPreviewTexture(Android.Graphics.SurfaceTexture surface_texture) { }
        public void SetPreviewCallback(IPreviewCallback callback) { }
        public void SetDisplayOrientation(int degrees) { }
        public void StartPreview() { }
        public void StopPreview() { }
        public void AutoFocus(IAutoFocusCallback callback) => callback?.OnAutoFocus(false, this);
        public void CancelAutoFocus() { }
        public void TakePicture(IShutterCallback shutter, IPictureCallback raw, IPictureCallback postview, IPictureCallback jpeg) { }
        public void Release() { }

        public class CameraInfo : Java.Lang.Object
        {
            public CameraFacing Facing { get; set; }
            public int Orientation { get; set; }
        }

        public class Size : Java.Lang.Object
        {
            public Size(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class Parameters : Java.Lang.Object
        {
            public const string FlashModeOff = "off";
            public const string FlashModeOn = "on";
            public const string FlashModeAuto = "auto";
            public const string FlashModeRedEye = "red-eye";
            public const string FlashModeTorch = "torch";
            public const string FocusModeAuto = "auto";
            public const string FocusModeInfinity = "infinity";
            public const string FocusModeFixed = "fixed";
            public const string FocusModeContinuousPicture = "continuous-picture";

            public int JpegQuality { get; set; }
            public string FocusMode { get; set; }
            public string FlashMode { get; set; }
            public IList<string> SupportedFocusModes { get; } = new List<string>();
            public IList<string> SupportedFlashModes { get; } = new List<string>();
            public IList<Size> SupportedPreviewSizes { get; } = new List<Size>();
            public IList<Size> SupportedPictureSizes { get; } = new List<Size>();
            public Size PreviewSize { get; private set; }
            public Size PictureSize { get; private set; }
            public int MaxZoom { get; set; }
            public int Zoom { get; set; }
            public int Rotation { get; private set; }

            public void SetPreviewSize(int width, int height) => PreviewSize = new Size(width, height);
            public void SetPictureSize(int width, int height) => PictureSize = new Size(width, height);
            public void SetRotation(int rotation) => Rotation = rotation;
        }

        public interface IAutoFocusCallback
        {
            void OnAutoFocus(bool success, Camera camera);
        }

        public interface IShutterCallback
        {
            void OnShutter();
        }

        public interface IPictureCallback
        {
            void OnPictureTaken(byte[] data, Camera camera);
        }

        public interface IPreviewCallback
        {
            void OnPreviewFrame(byte[] data, Camera camera);
        }
    }
}
