/*
 * Draws a Xamarin.Forms Frame with no content of its own, taking both the background and the
 * border colour from the element.
 */
using Xamarin.Forms;

namespace ALVITIA.Skia
{
    public class SkiaFrameRenderer : SkiaVisualElementRenderer<Frame>
    {
        public SkiaFrameRenderer(SkiaPlatform platform, Frame element)
               : base(platform, element)
        {
        }

        protected override Color _getBackgroundColor()
        {
            return this.Element.BackgroundColor;
        }

        protected override Color _getBorderColor()
        {
            return Element.BorderColor;
        }

        protected override void _draw(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
        {
        }
    }
}
