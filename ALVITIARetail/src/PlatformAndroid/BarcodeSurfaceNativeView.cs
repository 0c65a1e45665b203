using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Hardware;
using Android.Views;
using ALVITIA.Framework;
using ALVITIA.Logging;
using ALVITIA.PlatformAndroid.Extensions.CameraView;
using Xamarin.Forms;
using ZXing;
using BarcodeFormat = ALVITIA.Barcode.BarcodeFormat;
using Camera = Android.Hardware.Camera;
using Result = ALVITIA.Barcode.Result;

namespace ALVITIA.PlatformAndroid
{
    /// <summary>
    /// Native view of BarcodeScannerView: shows the back camera's preview (old camera API) and,
    /// while analysis is on, decodes its frames with ZXing, one at a time; each EAN-8, EAN-13 or
    /// Code 128 code read goes to the command given to StartScanning, on the main thread. On a
    /// device without a camera scanning is logged as impossible and the view stays empty.
    /// </summary>
    public class BarcodeSurfaceNativeView : SurfaceView, ISurfaceHolderCallback
    {
        private static readonly Dictionary<ZXing.BarcodeFormat, BarcodeFormat> _formats = new Dictionary<ZXing.BarcodeFormat, BarcodeFormat>
        {
            { ZXing.BarcodeFormat.EAN_8, BarcodeFormat.EAN_8 },
            { ZXing.BarcodeFormat.EAN_13, BarcodeFormat.EAN_13 },
            { ZXing.BarcodeFormat.CODE_128, BarcodeFormat.CODE_128 },
        };

        private MobileBarcodeScanningOptions _options;
        private Command<Result> _command_result;
        private readonly Camera.CameraInfo _camera_info = new Camera.CameraInfo();
        private Camera _camera;
        private bool _surface_ready;
        private bool _analyzing = true;
        private bool _torch_on;
        private volatile bool _decoding;

        public BarcodeSurfaceNativeView(Context context, MobileBarcodeScanningOptions options) : base(context)
        {
            _options = options;
            Holder.AddCallback(this);
        }

        /// <summary>
        /// Opens the back camera and reads codes until StopScanning; analysis starts on.
        /// </summary>
        public void StartScanning(Command<Result> command_result, MobileBarcodeScanningOptions options = null)
        {
            _command_result = command_result;
            _options = options ?? _options;
            _analyzing = true;
            if (_camera != null)
            {
                return;
            }
            var camera_id = -1;
            for (var id = 0; id < Camera.NumberOfCameras && camera_id < 0; id++)
            {
                Camera.GetCameraInfo(id, _camera_info);
                if (_camera_info.Facing == Android.Hardware.CameraFacing.Back)
                {
                    camera_id = id;
                }
            }
            if (camera_id < 0)
            {
                Log.Warning("Barcode scanner: this device has no back camera.");
                return;
            }
            try
            {
                _camera = Camera.Open(camera_id);
                var parameters = _camera.GetParameters();
                if (parameters.SupportedFocusModes.Contains(Camera.Parameters.FocusModeContinuousPicture))
                {
                    parameters.FocusMode = Camera.Parameters.FocusModeContinuousPicture;
                }
                _camera.SetParameters(parameters);
                _camera.SetPreviewCallback(new CameraPreviewCallback(frame => _onPreviewFrame(frame.data, frame.camera)));
                Torch(_torch_on);
                if (_surface_ready)
                {
                    _startPreview();
                }
            }
            catch (System.Exception e)
            {
                Log.Error(e, "Barcode scanner: the camera could not be opened");
                _releaseCamera();
            }
        }

        public void StopScanning()
        {
            _command_result = null;
            _releaseCamera();
        }

        public void PauseAnalysis()
        {
            _analyzing = false;
        }

        public void ResumeAnalysis()
        {
            _analyzing = true;
        }

        /// <summary>
        /// Switches the camera's light; kept for the next camera when none is open.
        /// </summary>
        public void Torch(bool on)
        {
            _torch_on = on;
            if (_camera == null)
            {
                return;
            }
            var parameters = _camera.GetParameters();
            var mode = on ? Camera.Parameters.FlashModeTorch : Camera.Parameters.FlashModeOff;
            if (parameters.SupportedFlashModes.Contains(mode))
            {
                parameters.FlashMode = mode;
                _camera.SetParameters(parameters);
            }
        }

        public void AutoFocus()
        {
            _camera?.AutoFocus(new CameraAutoFocusCallback(null));
        }

        void ISurfaceHolderCallback.SurfaceCreated(ISurfaceHolder holder)
        {
            _surface_ready = true;
            if (_camera != null)
            {
                _startPreview();
            }
        }

        void ISurfaceHolderCallback.SurfaceChanged(ISurfaceHolder holder, Format format, int width, int height)
        {
        }

        void ISurfaceHolderCallback.SurfaceDestroyed(ISurfaceHolder holder)
        {
            _surface_ready = false;
            _camera?.StopPreview();
        }

        private void _startPreview()
        {
            // The back camera's preview is turned by its sensor's angle less the display's rotation.
            var display_degrees = (int)(AndroidX.Core.View.ViewCompat.GetDisplay(this)?.Rotation ?? SurfaceOrientation.Rotation0) * 90;
            _camera.SetPreviewDisplay(Holder);
            _camera.SetDisplayOrientation((_camera_info.Orientation - display_degrees + 360) % 360);
            _camera.StartPreview();
        }

        private void _releaseCamera()
        {
            if (_camera != null)
            {
                _camera.SetPreviewCallback(null);
                _camera.StopPreview();
                _camera.Release();
                _camera = null;
            }
        }

        private void _onPreviewFrame(byte[] data, Camera camera)
        {
            var command_result = _command_result;
            // One frame is decoded at a time; frames arriving meanwhile are skipped.
            if (data == null || !_analyzing || command_result == null || _decoding)
            {
                return;
            }
            _decoding = true;
            var size = camera.GetParameters().PreviewSize;
            Task.Run(() =>
            {
                try
                {
                    var source = new PlanarYUVLuminanceSource(data, size.Width, size.Height, 0, 0, size.Width, size.Height, false);
                    var reader = new BarcodeReaderGeneric { AutoRotate = true };
                    reader.Options.TryHarder = true;
                    reader.Options.PossibleFormats = _formats.Keys.ToList();
                    var read = reader.Decode(source);
                    if (read != null && _analyzing && _formats.TryGetValue(read.BarcodeFormat, out var format))
                    {
                        var result = new Result(read.Text, format);
                        Device.BeginInvokeOnMainThread(() => command_result.Execute(result));
                    }
                }
                catch (System.Exception e)
                {
                    Log.Error(e, "Barcode scanner: a frame could not be decoded");
                }
                finally
                {
                    _decoding = false;
                }
            });
        }
    }
}
