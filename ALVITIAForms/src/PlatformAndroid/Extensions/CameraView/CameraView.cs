/*
 * Hosts an Android camera preview as a FrameLayout and delegates nearly every camera operation to
 * a CameraViewImpl chosen at construction. It uses Api14_Camera1 below Lollipop or when
 * CameraViewConfig forces the old API, and Api21_Camera2 otherwise, each paired with a preview
 * from _createPreviewImpl. A DisplayOrientationDetector, enabled and disabled with window
 * attachment, forwards orientation changes to the implementation. OnMeasure uses the last known
 * orientation to size the preview so it covers the whole view. Pinch gestures drive zoom, and
 * settings survive state saving through SavedState. If Start fails, the view rebuilds itself on
 * Api14_Camera1 with a SurfaceView preview and reapplies the saved settings.
 */
using System;
using System.Collections.Immutable;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.View;
using ALVITIA.Forms;
using ALVITIA.Logging;
using ALVITIA.Standard;
using Java.Interop;

namespace ALVITIA.PlatformAndroid.Extensions.CameraView
{
    /// <summary>
    /// Object respresentation of <see cref="CameraView"/>.
    /// </summary>
    public class CameraView : FrameLayout, ICameraViewCallbacks
    {
        // Delegates:
        public OnPictureTakenDelegate? HandlePictureTaken { get; set; }
        public OnFocusLockedDelegate? HandleFocusLocked { get; set; }
        public OnFrameDelegate? HandleFrame { get; set; }

        /// <summary>
        /// Parcelable snapshot of the camera settings; the parcel constructor must read values in
        /// exactly the order WriteToParcel writes them: facing, ratio X, ratio Y, autofocus byte,
        /// flash.
        /// </summary>
        protected class SavedState : BaseSavedState
        {
            public CameraFacing Facing;
            public AspectRatio Ratio = null!;
            public bool AutoFocus;
            public CameraFlash Flash;
            public bool Zoom;

            /// <summary>
            /// Overload for the class-loader creator path; the loader is not used.
            /// </summary>
            public SavedState(Parcel source, Java.Lang.ClassLoader loader) : this(source)
            {
            }

            public SavedState(Parcel source) : base(source)
            {
                Facing = (CameraFacing)source.ReadInt();
                Ratio = new AspectRatio(source.ReadInt(), source.ReadInt());
                // Autofocus travels as a single byte, written as 1 or 0; any nonzero byte reads
                // back as true.
                AutoFocus = source.ReadByte() != 0;
                Flash = (CameraFlash)source.ReadInt();
            }

            public SavedState(IParcelable superState) : base(superState)
            {
            }

            public override void WriteToParcel(Parcel p, ParcelableWriteFlags flags)
            {
                base.WriteToParcel(p, flags);
                p.WriteInt((int)Facing);
                p.WriteInt(Ratio.X);
                p.WriteInt(Ratio.Y);
                p.WriteByte((sbyte)(AutoFocus ? 1 : 0));
                p.WriteInt((int)Flash);
            }

            /// <summary>
            /// Exposes the creator as the static CREATOR field that Android looks up when
            /// recreating this parcelable from a parcel.
            /// </summary>
            [ExportField("CREATOR")]
            private static SavedStateCreator InititalizeCreator()
            {
                return new SavedStateCreator();
            }

            public class SavedStateCreator : Java.Lang.Object, IParcelableClassLoaderCreator
            {
                public Java.Lang.Object CreateFromParcel(Parcel source)
                {
                    return new SavedState(source);
                }

                public Java.Lang.Object CreateFromParcel(Parcel source, Java.Lang.ClassLoader loader)
                {
                    return new SavedState(source);
                }

                public Java.Lang.Object[] NewArray(int size)
                {
                    return new Java.Lang.Object[size];
                }
            }
        }

        /// <summary>
        /// Used for error dialogs and handed to each camera implementation, including the fallback
        /// one built in Start.
        /// </summary>
        private readonly ALVITIA.Forms.IWindowContext _window_context;

        /// <summary>
        /// Stays null in edit mode, where the constructor returns early; members that dereference
        /// it with ! assume it was created.
        /// </summary>
        private CameraViewImpl? _impl;

        /// <summary>
        /// When false, OnMeasure skips sizing the view itself from the aspect ratio and only sizes
        /// the preview.
        /// </summary>
        private bool _adjustViewBounds;

        private bool _zoomEnabled = true;

        private DisplayOrientationDetector? _displayOrientationDetector;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="context">Android context.</param>
        /// <param name="window_context">Window used for messages.</param>
        public CameraView(Context context, ALVITIA.Forms.IWindowContext window_context): base(context)
        {
            _window_context = window_context;

            // In the layout editor no camera implementation or orientation detector is created.
            if (IsInEditMode)
            {
                _displayOrientationDetector = null;
                return;
            }

            // The preview is built first because each implementation takes it; both choices test
            // the same API level condition, so Api21_Camera2 gets Api14_TextureViewPreview and
            // Api14_Camera1 gets Api9_SurfaceViewPreview.
            PreviewImpl preview_impl = _createPreviewImpl(context, false);
            if (Build.VERSION.SdkInt < BuildVersionCodes.Lollipop || CameraViewConfig.ShouldForceCameraApi1())
            {
                _impl = new Api14_Camera1(window_context, preview_impl, context, this);
            }
            else
            {
                _impl = new Api21_Camera2(window_context, preview_impl, context, this);
            }

            // Defaults are pushed into the new implementation: back camera, autofocus on,
            // automatic flash, pinch zoom on and the default aspect ratio, marked as initializing.
            SetFacing(CameraFacing.Back);
            SetAutoFocus(true);
            SetFlash(CameraFlash.Auto);
            SetZoomEnabled(true);
            SetAspectRatio(Constants.DEFAULT_ASPECT_RATIO, true);

            _displayOrientationDetector = new DisplayOrientationDetector(context)
            {
                HandleDisplayOrientationChanged = (display_orientation) =>
                {
                    _impl!.SetDisplayOrientation(display_orientation);
                }
            };
        }

        private PreviewImpl _createPreviewImpl(Context context, bool isLegacy)
        {
            PreviewImpl preview;
            // isLegacy forces the Api9_SurfaceViewPreview branch regardless of API level, which
            // Start uses for its Camera1 fallback; either preview adds its view to this layout.
            if ((Build.VERSION.SdkInt < BuildVersionCodes.Lollipop || CameraViewConfig.ShouldForceCameraApi1()) | isLegacy)
            {
                preview = new Api9_SurfaceViewPreview(context, this);
            }
            else
            {
                preview = new Api14_TextureViewPreview(context, this);
            }
            return preview;
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            // custom code, when not in edit mode
            if (!IsInEditMode)
            {
                // The detector needs the display this view is attached to, so it is enabled only
                // here and disabled again before detaching.
                _displayOrientationDetector!.Enable(ViewCompat.GetDisplay(this)!);
            }
        }

        protected override void OnDetachedFromWindow()
        {
            // custom code, when not in edit mode
            if (!IsInEditMode)
            {
                _displayOrientationDetector!.Disable();
            }
            base.OnDetachedFromWindow();
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            if (IsInEditMode)
            {
                base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
                return;
            }

            // Handle android:adjustViewBounds
            if (_adjustViewBounds)
            {
                // Without an open camera, the view measures normally and ignores the aspect ratio.
                if (!IsCameraOpened())
                {
                    base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
                    return;
                }
                var widthMode = View.MeasureSpec.GetMode(widthMeasureSpec);
                var heightMode = View.MeasureSpec.GetMode(heightMeasureSpec);
                if (widthMode == MeasureSpecMode.Exactly && heightMode != MeasureSpecMode.Exactly)
                {
                    // Measured width is fixed, but height has a maximum value.
                    // We should calculate and set measured height based on current aspect ratio
                    var ratio = GetAspectRatio();
                    // Example: an exact width of 1000 with a ratio whose ToFloat is 0.75 gives a
                    // height of 750.
                    var height = (int)(View.MeasureSpec.GetSize(widthMeasureSpec) * ratio.ToFloat());
                    if (heightMode == MeasureSpecMode.AtMost)
                    {
                        // With AtMost the computed height is capped at the parent's limit; with
                        // Unspecified it is used as is.
                        height = height <= View.MeasureSpec.GetSize(heightMeasureSpec) ? height : View.MeasureSpec.GetSize(heightMeasureSpec);
                    }
                    base.OnMeasure(widthMeasureSpec, View.MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Exactly));
                }
                else if (widthMode != MeasureSpecMode.Exactly && heightMode == MeasureSpecMode.Exactly)
                {
                    // Measured height is fixed, but width has a maximum value.
                    // We should calculate and set measured width based on current aspect ratio
                    var ratio = GetAspectRatio();
                    // Mirror of the case above: the width is the fixed height times the ratio,
                    // capped under AtMost.
                    var width = (int)(View.MeasureSpec.GetSize(heightMeasureSpec) * ratio.ToFloat());
                    if (widthMode == MeasureSpecMode.AtMost)
                    {
                        width = width <= View.MeasureSpec.GetSize(widthMeasureSpec) ? width : View.MeasureSpec.GetSize(widthMeasureSpec);
                    }
                    base.OnMeasure(View.MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly), heightMeasureSpec);
                }
                else
                {
                    base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
                }
            }
            else
            {
                base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            }
            // Handle cropping, adjust measured size to match preview aspect ratio
            int width_2 = MeasuredWidth;
            int height_2 = MeasuredHeight;
            AspectRatio ratio_2 = GetAspectRatio();
            // When the last known display orientation is 0 or 180, the ratio is inverted before it
            // is compared with the view's shape.
            if ((_displayOrientationDetector!.GetLastKnownDisplayOrientation() % 180) == 0)
            {
                ratio_2 = ratio_2.Inverse();
            }
            // Integer math, multiplying before dividing. With ratio X 3 and Y 4 in a 1080 by 1200
            // view, 1080*4/3 is 1440, which is more than 1200, so the preview is measured 1080 by
            // 1440 and is taller than the view. In a 1080 by 1600 view the else branch measures it
            // 1200 by 1600, wider than the view.
            if (height_2 < width_2 * ratio_2.Y / ratio_2.X)
            {
                _impl!.GetView()!.Measure(
                        MeasureSpec.MakeMeasureSpec(width_2, MeasureSpecMode.Exactly),
                        MeasureSpec.MakeMeasureSpec(width_2 * ratio_2.Y / ratio_2.X, MeasureSpecMode.Exactly)
                );
            }
            else
            {
                _impl!.GetView()!.Measure(
                        MeasureSpec.MakeMeasureSpec(height_2 * ratio_2.X / ratio_2.Y, MeasureSpecMode.Exactly),
                        MeasureSpec.MakeMeasureSpec(height_2, MeasureSpecMode.Exactly)
                );
            }
        }

        public override bool OnTouchEvent(MotionEvent? e)
        {
            if (_impl == null)
            {
                return base.OnTouchEvent(e);
            }
            // Only two-finger gestures affect zoom: lifting a finger ends the pinch, and any other
            // action updates the zoom. Every event is consumed once an implementation exists, even
            // when zoom is disabled.
            var action = e!.ActionMasked;
            if (e.PointerCount == 2)
            {
                if (_zoomEnabled)
                {
                    if ((action == MotionEventActions.PointerUp) || (action == MotionEventActions.Up))
                    {
                        _impl.OnPinchFingerUp();
                    }
                    else
                    {
                        _impl.Zoom(e);
                    }
                }
                return true;
            }
            else
            {
                return true;
            }
        }

        protected override IParcelable? OnSaveInstanceState()
        {
            // Each value is read through the getters, which query the implementation, plus the
            // local zoom flag.
            SavedState ss = new SavedState(base.OnSaveInstanceState()!)
            {
                Facing = GetFacing(),
                Ratio = GetAspectRatio(),
                AutoFocus = GetAutoFocus(),
                Flash = GetFlash(),
                Zoom = IsZoomEnabled()
            };
            return ss;
        }

        protected override void OnRestoreInstanceState(IParcelable? state)
        {
            if (state is SavedState ss)
            {
                // The base state is restored from the wrapped SuperState; the values are then
                // reapplied through the setters, so the aspect ratio may request a new layout.
                base.OnRestoreInstanceState(ss.SuperState);
                SetFacing(ss.Facing);
                SetAspectRatio(ss.Ratio, true);
                SetAutoFocus(ss.AutoFocus);
                SetFlash(ss.Flash);
                SetZoomEnabled(ss.Zoom);
            }
            else
            {
                base.OnRestoreInstanceState(state);
            }
        }

        public void Start()
        {
            ALVITIA.Logging.Log.Debug("Start... (" + _impl?.GetType().Name + ")");
            // A false return triggers the fallback: settings are saved, the implementation is
            // replaced by Api14_Camera1 with a legacy preview, and the settings are restored onto
            // it before it starts.
            if (!_impl!.Start())
            {
                IParcelable? save_state = OnSaveInstanceState();
                // fall back to camera api 1 with a legacy preview.
                _impl = new Api14_Camera1(_window_context, _createPreviewImpl(Context!, true), Context!, this);
                OnRestoreInstanceState(save_state);
                _impl.Start();
            }
            ALVITIA.Logging.Log.Debug("Started. (" + _impl?.GetType().Name + ")");
        }

        public void Stop()
        {
            _impl!.Stop();
        }

        public bool IsCameraOpened()
        {
            return _impl!.IsCameraOpened();
        }

        public void setAdjustViewBounds(bool adjustViewBounds)
        {
            // A new layout is requested only when the value actually changes.
            if (_adjustViewBounds != adjustViewBounds)
            {
                _adjustViewBounds = adjustViewBounds;
                RequestLayout();
            }
        }

        public bool getAdjustViewBounds()
        {
            return _adjustViewBounds;
        }

        public void SetFacing(CameraFacing facing)
        {
            _impl!.SetFacing(facing);
        }

        public void SwitchCamera()
        {
            // Any facing other than Back switches to Back.
            if (GetFacing() == CameraFacing.Back)
            {
                SetFacing(CameraFacing.Front);
            }
            else
            {
                SetFacing(CameraFacing.Back);
            }
        }

        public CameraFacing GetFacing()
        {
            return _impl!.GetFacing();
        }

        public ImmutableSortedSet<AspectRatio>? GetSupportedAspectRatios()
        {
            return _impl!.GetSupportedAspectRatios();
        }

        public void SetAspectRatio(AspectRatio ratio, bool isInitializing)
        {
            // Only a true result from the implementation requests a new layout, so OnMeasure can
            // resize for the new ratio.
            if (_impl!.SetAspectRatio(ratio, isInitializing))
            {
                RequestLayout();
            }
        }

        public AspectRatio GetAspectRatio()
        {
            return _impl!.GetAspectRatio();
        }

        public void SetAutoFocus(bool autofocus)
        {
            _impl!.SetAutoFocus(autofocus);
        }

        public bool GetAutoFocus()
        {
            return _impl!.GetAutoFocus();
        }

        public void SetFlash(CameraFlash flash)
        {
            _impl!.SetFlash(flash);
        }

        public CameraFlash GetFlash()
        {
            return _impl!.GetFlash();
        }

        public Resolution? GetPreviewResolution()
        {
            return _impl!.GetPreviewResolution();
        }

        public Resolution? GetPictureResolution()
        {
            return _impl!.GetPictureResolution();
        }

        public void TakePicture()
        {
            // Failures while capturing are logged as fatal and shown in a message box on the
            // window context instead of propagating to the caller.
            try
            {
                _impl!.TakePicture();
            }
            catch(Exception exc)
            {
                ALVITIA.Logging.Log.Fatal(exc);
                Dialogs.OpenMessageBox(_window_context, exc);
            }
        }

        public void SetPixelsPerOneZoomLevel(int pixels)
        {
            // Does nothing when no implementation exists, as in edit mode.
            _impl?.SetPixelsPerOneZoomLevel(pixels);
        }

        public void SetZoomEnabled(bool zoom_on_pinch)
        {
            // This view's touch handling reads the flag; it is not passed to the implementation
            // here.
            _zoomEnabled = zoom_on_pinch;
        }

        public bool IsZoomEnabled()
        {
            return _zoomEnabled;
        }

        public int GetDefaultOrientation()
        {
            // Without an implementation, as in edit mode, the reported default orientation is 0.
            if (_impl != null)
            {
                return _impl.GetCameraDefaultOrientation();
            }
            return 0;
        }
    }
}
