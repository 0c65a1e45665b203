/*
 * Renders the desktop tab content control without drawing anything of its own. Its children are
 * drawn inside bounds shrunk by one unit on every side, which keeps them off the outermost ring.
 */
using ALVITIA.Forms;
using Xamarin.Forms;

namespace ALVITIA.Skia
{
    public sealed class SkiaDesktopTabContentControlRenderer : SkiaVisualElementRenderer<DesktopTabContentControl>
    {
        public SkiaDesktopTabContentControlRenderer(SkiaPlatform platform, DesktopTabContentControl element)
            : base(platform, element)
        {
        }

        protected override void _draw(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
        {
        }

        protected override void _drawChildren(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
        {
            bounds.Inflate(-1, -1);
            base._drawChildren(canvas, draw_info, bounds);
        }
    }
}
