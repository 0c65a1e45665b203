using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Skia;
using ALVITIA.Skia.Native;
using Xamarin.Forms;
using Xunit;

namespace ALVITIA.Tests.Ui
{
    public class SkiaHostTests
    {
        /// <summary>
        /// A page of two boxes is laid out and drawn into an off-screen surface, and a hit test for
        /// a left click below the first box finds the second (the tappable one).
        /// </summary>
        [Fact]
        public async Task PageIsDrawnOffScreenAndAHitTestFindsTheBoxUnderThePoint()
        {
            FormsTestPlatform.Init();
            var wrapper = new Wrapper();
            wrapper.Services.AddFromAssembly<SkiaHost>();
            wrapper.Services.Add<SkiaRendererFactory<SkiaBoxViewRenderer, BoxView>, ISkiaRendererFactory<BoxView>>();
            var top = new BoxView { Color = Color.Red, HeightRequest = 50 };
            var bottom = new BoxView { Color = Color.Blue, HeightRequest = 50, GestureRecognizers = { new TapGestureRecognizer() } };
            var page = new ContentPage { Content = new StackLayout { Spacing = 0, Children = { top, bottom } } };
            const int width = 100, height = 200;
            var buffer = Marshal.AllocHGlobal(width * height * 4);
            try
            {
                var hit = await Device.InvokeOnMainThreadAsync(() =>
                {
                    var host = new SkiaHost(wrapper, page.ToElementModel());
                    var surface = NativeSkiaSurface.Create(width, height, buffer);
                    host.SendPaintSurface(new SkiaPaintEventArgs(surface, new DrawInfo(width, height)));
                    ((IDisposable)surface).Dispose();
                    host.DoHitTest(new HitTestPurpose(HitTestPurposeKind.BUTTON_LEFT_CLICK), new DrawPoint(50, 75), out SkiaBaseRenderer renderer);
                    return renderer;
                });
                Assert.Equal(new Rectangle(0, 50, 100, 50), bottom.Bounds);
                var pixel = new byte[4];
                Marshal.Copy(buffer + (75 * width + 50) * 4, pixel, 0, 4);
                Assert.Equal(new byte[] { 255, 0, 0, 255 }, pixel); // BGRA blue
                Assert.Same(bottom, hit?.Model.Element);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }
        /// <summary>
        /// Text set in code on an edit field reaches its Skia editor: the field draws it.
        /// </summary>
        [Fact]
        public async Task TextSetInCodeOnAnEditFieldIsDrawnByItsEditor()
        {
            FormsTestPlatform.Init();
            var wrapper = new Wrapper();
            wrapper.Services.AddFromAssembly<SkiaHost>();
            // the host registers the renderers of its controls
            wrapper.Services.Add<SkiaRendererFactory<SkiaTextEditControlRenderer, TextEditControl>, ISkiaRendererFactory<TextEditControl>>();
            const int width = 200, height = 40;
            var buffer = Marshal.AllocHGlobal(width * height * 4);
            try
            {
                var inked = await Device.InvokeOnMainThreadAsync(() =>
                {
                    var field = new TextEditControl(null) { BackgroundColor = Color.White, HeightRequest = height };
                    var host = new SkiaHost(wrapper, new ContentPage { Content = field }.ToElementModel());
                    int Paint()
                    {
                        var surface = NativeSkiaSurface.Create(width, height, buffer);
                        host.SendPaintSurface(new SkiaPaintEventArgs(surface, new DrawInfo(width, height)));
                        ((IDisposable)surface).Dispose();
                        var pixels = new byte[width * height * 4];
                        Marshal.Copy(buffer, pixels, 0, pixels.Length);
                        var dark = 0;
                        for (var i = 0; i < pixels.Length; i += 4)
                            dark += pixels[i + 1] < 128 ? 1 : 0;
                        return dark;
                    }
                    var before = Paint();
                    field.Text = "WWWW";
                    return (before, after: Paint());
                });
                Assert.True(inked.after > inked.before + 20, $"dark pixels before {inked.before}, after {inked.after}");
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>
        /// Keys typed into an edit field: Tab moves the focus to the next field, and ctrl+Z undoes
        /// the last typing in the field's text.
        /// </summary>
        [Fact]
        public async Task TabMovesToTheNextFieldAndCtrlZUndoesTheLastTyping()
        {
            FormsTestPlatform.Init();
            var wrapper = new Wrapper();
            wrapper.Services.AddFromAssembly<SkiaHost>();
            wrapper.Services.Add<SkiaRendererFactory<SkiaTextEditControlRenderer, TextEditControl>, ISkiaRendererFactory<TextEditControl>>();
            var first = new TextEditControl(null) { HeightRequest = 40 };
            var second = new TextEditControl(null) { HeightRequest = 40 };
            const int width = 200, height = 80;
            var buffer = Marshal.AllocHGlobal(width * height * 4);
            try
            {
                var focused = await Device.InvokeOnMainThreadAsync(() =>
                {
                    var host = new SkiaHost(wrapper, new ContentPage { Content = new StackLayout { Spacing = 0, Children = { first, second } } }.ToElementModel());
                    var surface = NativeSkiaSurface.Create(width, height, buffer);
                    host.SendPaintSurface(new SkiaPaintEventArgs(surface, new DrawInfo(width, height)));
                    ((IDisposable)surface).Dispose();
                    SkiaRegistrar.GetRenderer(first.ToElementModel()).SendFocus();
                    host.SendTextInput("a");
                    host.SendTextInput("b");
                    host.SendKeyDown(SkiaKey.LeftCtrl);
                    host.SendKeyDown(SkiaKey.Z);
                    host.SendKeyUp(SkiaKey.LeftCtrl);
                    host.SendKeyDown(SkiaKey.Tab);
                    return host.FindFocusedElement(out var renderer) ? renderer.Model.Element : null;
                });
                Assert.Equal("a", first.Text);
                Assert.Same(second, focused);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>
        /// A scroll asked of a hosted scroll view (a form's validation scrolls to its first invalid
        /// field and then shows its message) finishes, and the next frame shows the content moved.
        /// </summary>
        [Fact]
        public async Task AScrollToAnElementFinishesAndTheNextFrameShowsItOnTop()
        {
            FormsTestPlatform.Init();
            var wrapper = new Wrapper();
            wrapper.Services.AddFromAssembly<SkiaHost>();
            wrapper.Services.Add<SkiaRendererFactory<SkiaScrollViewRenderer, ScrollView>, ISkiaRendererFactory<ScrollView>>();
            wrapper.Services.Add<SkiaRendererFactory<SkiaBoxViewRenderer, BoxView>, ISkiaRendererFactory<BoxView>>();
            var bottom = new BoxView { Color = Color.Blue, HeightRequest = 100 };
            var scroll = new ScrollView { Content = new StackLayout { Spacing = 0, Children = { new BoxView { Color = Color.Red, HeightRequest = 100 }, bottom } } };
            const int size = 100;
            var buffer = Marshal.AllocHGlobal(size * size * 4);
            try
            {
                var finished = await Device.InvokeOnMainThreadAsync(async () =>
                {
                    var host = new SkiaHost(wrapper, new ContentPage { Content = scroll }.ToElementModel());
                    void Paint()
                    {
                        var surface = NativeSkiaSurface.Create(size, size, buffer);
                        host.SendPaintSurface(new SkiaPaintEventArgs(surface, new DrawInfo(size, size)));
                        ((IDisposable)surface).Dispose();
                    }
                    Paint();
                    var scrolled = scroll.ScrollToAsync(bottom, ScrollToPosition.Start, true);
                    var done = await Task.WhenAny(scrolled, Task.Delay(5000)) == scrolled;
                    Paint();
                    return done;
                });
                Assert.True(finished);
                var pixel = new byte[4];
                Marshal.Copy(buffer + (50 * size + 40) * 4, pixel, 0, 4);
                Assert.Equal(new byte[] { 255, 0, 0, 255 }, pixel); // BGRA blue
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>
        /// A click on a view with a tap gesture runs the gesture's command once.
        /// </summary>
        [Fact]
        public async Task AClickRunsTheTapGesturesCommandOnce()
        {
            FormsTestPlatform.Init();
            var wrapper = new Wrapper();
            wrapper.Services.AddFromAssembly<SkiaHost>();
            var runs = 0;
            var box = new BoxView { HeightRequest = 50, GestureRecognizers = { new TapGestureRecognizer { Command = new Command(() => runs++) } } };
            await Device.InvokeOnMainThreadAsync(() =>
            {
                var host = new SkiaHost(wrapper, new ContentPage { Content = box }.ToElementModel());
                var buffer = Marshal.AllocHGlobal(100 * 100 * 4);
                var surface = NativeSkiaSurface.Create(100, 100, buffer);
                host.SendPaintSurface(new SkiaPaintEventArgs(surface, new DrawInfo(100, 100)));
                ((IDisposable)surface).Dispose();
                Marshal.FreeHGlobal(buffer);
                host.DoHitTest(new HitTestPurpose(HitTestPurposeKind.BUTTON_LEFT_CLICK), new DrawPoint(50, 25), out SkiaBaseRenderer renderer);
                renderer.SendMouseLeftUp(new DrawPoint(50, 25));
            });
            Assert.Equal(1, runs);
        }
    }
}
