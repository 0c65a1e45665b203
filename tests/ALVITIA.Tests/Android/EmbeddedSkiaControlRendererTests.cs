using ALVITIA.Forms;
using ALVITIA.PlatformAndroid;
using ALVITIA.Skia;
using global::Android.Views;
using Xunit;

namespace ALVITIA.Tests.Android
{
    public class EmbeddedSkiaControlRendererTests
    {
        [Fact]
        public void TheRendererPaintsTheControlAndHandsItTouchesInDeviceIndependentUnits()
        {
            var control = new EmbeddedSkiaControl { IgnorePixelScaling = true };
            var renderer = new EmbeddedSkiaControlRenderer_Android(new global::Android.Content.Context());
            renderer.SetElement(control);
            renderer.Control.Layout(0, 0, 200, 100);
            DrawInfo painted = default;
            control.PaintSurface += (sender, e) => painted = e.Info;
            EmbeddedSkiaTouchEventArgs touched = null;
            control.Touch += (sender, e) => { touched = e; e.Handled = true; };

            control.InvalidateSurface();
            // The host's density is 2.75: 275 x 55 px are 100 x 20 device-independent units.
            var handled = renderer.Control.DispatchTouchEvent(new MotionEvent(MotionEventActions.Down, 275f, 55f));

            Assert.Equal((200, 100), (painted.DrawWidth, painted.DrawHeight));
            Assert.True(handled);
            Assert.Equal((DrawTouchAction.Pressed, 100f, 20f, true), (touched.ActionType, touched.Location.X, touched.Location.Y, touched.InContact));
        }
    }
}
