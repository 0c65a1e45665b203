// Stand-in for SkiaSharp.Views.Android.SKCanvasView: on a device an Android view whose surface
// SkiaSharp draws on. Here there is no screen: Invalidate paints the view's size into an
// off-screen raster surface, so PaintSurface handlers run as they would on a device.
using System;
using Android.Content;
using SkiaSharp;

namespace SkiaSharp.Views.Android
{
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }

        public SKImageInfo Info { get; }
    }

    public class SKCanvasView : global::Android.Views.View
    {
        public SKCanvasView(Context context) : base(context)
        {
        }

        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        public bool IgnorePixelScaling { get; set; }

        /// <summary>
        /// The size of the last painted surface.
        /// </summary>
        public SKSize CanvasSize { get; private set; }

        public override void Invalidate()
        {
            base.Invalidate();
            if (Width <= 0 || Height <= 0)
            {
                return;
            }
            var info = new SKImageInfo(Width, Height);
            using (var surface = SKSurface.Create(info))
            {
                CanvasSize = new SKSize(info.Width, info.Height);
                PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info));
            }
        }
    }
}
