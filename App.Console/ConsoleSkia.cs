using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using ALVITIA.Forms;
using ALVITIA.Skia;
using SkiaSharp;
using Xamarin.Forms;

namespace ALVITIA.PlatformConsole
{
    /// <summary>
    /// What the desktop head does for its window, off-screen: the Skia renderers of the app's
    /// controls, a <see cref="SkiaHost"/> over the application's root page, drawn into a surface of
    /// the window's size each time the host asks to be drawn again. The host's window is the
    /// platform's <see cref="NullSkiaWindow"/>: a console has no window to maximize or close.
    /// </summary>
    public static class ConsoleSkia
    {
        private static IntPtr _buffer;
        private static int _width;
        private static int _height;
        private static int _is_paint_scheduled;

        public static SkiaHost Host { get; private set; }

        /// <summary>
        /// Hosts the root page; call on the main thread before the page is laid out, so that its
        /// views are measured by their renderers.
        /// </summary>
        public static void Attach(Wrapper wrapper, Page root_page, Size window_size)
        {
            _registerRenderers(wrapper);
            _width = (int)window_size.Width;
            _height = (int)window_size.Height;
            _buffer = Marshal.AllocHGlobal(_width * _height * 4);
            Host = new SkiaHost(wrapper, root_page.ToElementModel());
            Host.ScheduleSkiaInvalidation += (sender, e) =>
            {
                if (Interlocked.Exchange(ref _is_paint_scheduled, 1) == 0)
                    ConsoleMainThread.BeginInvokeOnMainThread(Paint);
            };
            Host.SendScheduleSkiaInvalidation();
        }

        /// <summary>
        /// Draws the root page into the off-screen surface. Call on the main thread.
        /// </summary>
        public static void Paint()
        {
            Interlocked.Exchange(ref _is_paint_scheduled, 0);
            var surface = Surfaces.Create(Host.SkiaPlatform.Wrapper, _width, _height, _buffer);
            try
            {
                Host.SendPaintSurface(new SkiaPaintEventArgs(surface, new DrawInfo(_width, _height)));
            }
            finally
            {
                ((IDisposable)surface).Dispose();
            }
        }

        /// <summary>
        /// Draws a frame on the main thread and writes it to a PNG file (e.g. from the test server,
        /// whose expressions may be evaluated off the main thread:
        /// <c>NATIVECALLMETHOD(NATIVEFINDTYPE("ALVITIA.PlatformConsole.ConsoleSkia"), null, "SavePng", ARRAYNEW("/tmp/page.png"))</c>).
        /// </summary>
        public static string SavePng(string path)
        {
            Action save = () =>
            {
                Paint();
                using (var image = SKImage.FromPixels(new SKImageInfo(_width, _height, SKColorType.Bgra8888, SKAlphaType.Premul), _buffer, _width * 4))
                using (var data = image.Encode(SKEncodedImageFormat.Png, 100))
                using (var file = File.Create(path))
                    data.SaveTo(file);
            };
            if (ConsoleMainThread.IsInvokeRequired)
                Device.InvokeOnMainThreadAsync(save).GetAwaiter().GetResult();
            else
                save();
            return path;
        }

        private static void _register<TRenderer, TElement>(Wrapper wrapper) where TRenderer : SkiaBaseRenderer
            => wrapper.Services.Add<SkiaRendererFactory<TRenderer, TElement>, ISkiaRendererFactory<TElement>>();

        private static void _registerRenderers(Wrapper wrapper)
        {
            _register<SkiaBoxViewRenderer, BoxView>(wrapper);
            _register<SkiaCachedImageControlRenderer, CachedImageControl>(wrapper);
            _register<SkiaCheckBoxControlRenderer, CheckBoxControl>(wrapper);
            _register<SkiaClickableContentViewRenderer, ClickableContentView>(wrapper);
            _register<SkiaCustomTextEditMultilineControlRenderer, CustomTextEditMultilineControl>(wrapper);
            _register<SkiaDataGridControlRenderer, DataGridControl>(wrapper);
            _register<SkiaDateControlRenderer, DateControl>(wrapper);
            _register<SkiaDesktopMenuBaseLayoutRenderer, DesktopMenuBaseLayout>(wrapper);
            _register<SkiaDesktopMenuItemControlRenderer, DesktopMenuItemControl>(wrapper);
            _register<SkiaDesktopTabContentControlRenderer, DesktopTabContentControl>(wrapper);
            _register<SkiaFloatingActionButtonRenderer, FloatingActionButtonControl>(wrapper);
            _register<SkiaFormattedTextRenderer, FormattedTextControl>(wrapper);
            _register<SkiaFrameRenderer, Frame>(wrapper);
            _register<SkiaIconControlRenderer, IconControl>(wrapper);
            _register<SkiaImageControlRenderer, ImageControl>(wrapper);
            _register<SkiaLayoutButtonRenderer, LayoutButton>(wrapper);
            _register<SkiaListCellWrapperRenderer, ListCellWrapper_Flat>(wrapper);
            _register<SkiaMapOverlayBaseControlRenderer, MapOverlayBaseControl>(wrapper);
            _register<SkiaMapTileControlRenderer, MapTileControl>(wrapper);
            _register<SkiaMasterDetail2PageRenderer, MasterDetail2Page>(wrapper);
            _register<SkiaPickerControlRenderer, PickerControl>(wrapper);
            _register<SkiaProgressBarRenderer, ProgressBar>(wrapper);
            _register<SkiaScrollViewRenderer, ScrollView>(wrapper);
            _register<SkiaSelectBoxRenderer, SelectBox>(wrapper);
            _register<SkiaStackLayoutRenderer, StackLayout>(wrapper);
            _register<SkiaTextControlRenderer, TextControl>(wrapper);
            _register<SkiaTextEditControlRenderer, TextEditControl>(wrapper);
            _register<SkiaTextEditMultilineControlRenderer, TextEditMultilineControl>(wrapper);
            _register<SkiaTimeControlRenderer, TimeControl>(wrapper);
            _register<SkiaTooltipControlRenderer, TooltipControl>(wrapper);
            _register<SkiaTooltipTextControlRenderer, TooltipTextControl>(wrapper);
            _register<SkiaWindowIconButtonRenderer, WindowIconButton>(wrapper);
            _register<SkiaWindowIconControlRenderer, WindowIconControl>(wrapper);
        }
    }
}
