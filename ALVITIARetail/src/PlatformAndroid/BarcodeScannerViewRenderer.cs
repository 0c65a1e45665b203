/*
 * Binds the cross-platform BarcodeScannerView to an Android BarcodeSurfaceNativeView.
 * OnElementChanged builds the native view once and copies the element's current scanning, analysis
 * and torch state onto it. OnElementPropertyChanged then mirrors later changes of those three
 * properties. Barcodes found by the native view flow through a Command back to the element's
 * SendBarcodeResult, and a touch on the view triggers autofocus. Both handlers do nothing while
 * either the element or the native control is absent.
 */
using Android.Content;
using Android.Views;
using ALVITIA.Framework;
using System;
using System.ComponentModel;
using Xamarin.Forms.Platform.Android;

namespace ALVITIA.PlatformAndroid
{
    // All the code in this file is only included on Android.
    [Android.Runtime.Preserve(AllMembers = true)]
    public class BarcodeScannerViewRenderer : ViewRenderer<BarcodeScannerView, BarcodeSurfaceNativeView>
    {
        public BarcodeScannerViewRenderer(Context context) : base(context)
        {
        }

        public static void Init()
        {
            var temp = DateTime.UtcNow;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<BarcodeScannerView> e)
        {
            base.OnElementChanged(e);

            // Only the first attached element creates the native view, so the initial state below
            // is applied only here. Once Control exists, a later element change skips this block,
            // and so does a detach that leaves Element null.
            if (Control == null && Element != null)
            {
                // The -1, -1 layout parameters are Android's MATCH_PARENT, so the preview fills
                // the renderer in both directions. The options given here are defaults; the
                // element's own Options are handed over only when scanning starts.
                var nativeConverted = new BarcodeSurfaceNativeView(base.Context, new MobileBarcodeScanningOptions())
                {
                    LayoutParameters = new global::Android.Views.ViewGroup.LayoutParams(-1, -1)
                };

                // SetNativeControl has to come first because Control stays null until it is
                // assigned, and every call below goes through Control.
                SetNativeControl(nativeConverted);
                if (Element.IsScanning)
                {
                    // Each result the native view delivers through this command is handed to
                    // Element.SendBarcodeResult.
                    Control.StartScanning(new Xamarin.Forms.Command<Barcode.Result>((result) =>
                    {
                        Element.SendBarcodeResult(result);
                    }), Element.Options);
                }

                // Only the off state is pushed here; when IsAnalyzing is true the native view is
                // left as it was created.
                if (!Element.IsAnalyzing)
                {
                    Control.PauseAnalysis();
                }


                if (Element.IsTorchOn)
                {
                    Control.Torch(true);
                }
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Property changes can arrive before the native view exists or after the element is
            // detached; both cases are ignored.
            if (Element == null || Control == null)
            {
                return;
            }

            var property = e.PropertyName;
            // StartMethod and StopMethod bracket the switch, keyed by the changed property name
            // and given the same arguments on both calls.
            global::DK_Benchmark.StartMethod(property, nameof(OnElementPropertyChanged), "R:\\build\\w2_3\\B\\src\\modules\\Module.Retail\\PlatformAndroid\\Renderers\\BarcodeScannerViewRenderer.cs");
            // Only these three properties are mirrored; any other property name passes through the
            // switch without effect.
            switch (e.PropertyName)
            {
                case nameof(BarcodeScannerView.IsTorchOn):
                    Control.Torch(Element.IsTorchOn);
                    break;

                case nameof(BarcodeScannerView.IsScanning):
                    // Turning scanning on builds a fresh result command and passes the element's
                    // current Options, so changed options take effect on the next start. Turning
                    // it off calls StopScanning.
                    if (Element.IsScanning)
                    {
                        Control.StartScanning(new Xamarin.Forms.Command<Barcode.Result>((result) =>
                        {
                            Element.SendBarcodeResult(result);
                        }), Element.Options);
                    }
                    else
                    {
                        Control.StopScanning();
                    }
                    break;

                case nameof(BarcodeScannerView.IsAnalyzing):
                    if (Element.IsAnalyzing)
                        Control.ResumeAnalysis();
                    else
                        Control.PauseAnalysis();
                    break;
            }
            global::DK_Benchmark.StopMethod(property, nameof(OnElementPropertyChanged), "R:\\build\\w2_3\\B\\src\\modules\\Module.Retail\\PlatformAndroid\\Renderers\\BarcodeScannerViewRenderer.cs");
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            if (Element == null || Control == null)
            {
                return false;
            }
            global::DK_Benchmark.StartMethod(null, nameof(OnTouchEvent), "R:\\build\\w2_3\\B\\src\\modules\\Module.Retail\\PlatformAndroid\\Renderers\\BarcodeScannerViewRenderer.cs");
            var x = e.GetX();
            var y = e.GetY();

            if (Control != null)
            {
                Control.AutoFocus(); // make no assumptions about the touch-focus capabilities, even the touch events...
            }
            global::DK_Benchmark.StopMethod(null, nameof(OnTouchEvent), "R:\\build\\w2_3\\B\\src\\modules\\Module.Retail\\PlatformAndroid\\Renderers\\BarcodeScannerViewRenderer.cs");
            // Any touch with an attached control requests autofocus wherever it lands. The event
            // still goes to the base handler, whose result decides whether it counts as consumed.
            return base.OnTouchEvent(e);
        }
    }
}
