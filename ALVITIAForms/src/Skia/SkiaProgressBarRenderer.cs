/*
 * Renders a horizontal progress bar as a full-width track with a filled portion proportional to
 * the element's Progress. Progress is registered as an invalidating property in the constructor,
 * so it is part of the set that triggers a redraw.
 */
using ALVITIA.Forms;
using ALVITIA.Skia;
using Xamarin.Forms;

namespace ALVITIA.Skia
{
    public class SkiaProgressBarRenderer : SkiaVisualElementRenderer<ProgressBar>
    {
        public SkiaProgressBarRenderer(SkiaPlatform platform, ProgressBar element)
            : base(platform, element)
        {
            _invalidating_properties.AddRange(new string[] {
                WhichProperty<ProgressBar>(p => p.Progress)});
        }
        
        protected override void _draw(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
        {
            canvas.DrawRectFill(bounds, HardcodedStyles.ColorProgressBar1);
            // Progress is clamped to the 0 to 1 range: 1.5 fills the whole bar and -0.2 fills
            // none. On a 200-wide bar, 0.4 fills 80 pixels from the left.
            float fraction = (float)Element.Progress.Clamp(0d, 1d);
            canvas.DrawRectFill(new DrawRect(bounds.Left, bounds.Top, bounds.Left + fraction * bounds.Width, bounds.Bottom), HardcodedStyles.ColorProgressBar2);
        }

        protected override Size _getDesiredSize(int width, int height, bool is_width_specified, bool is_height_specified)
        {
            // The height is always 10. The width is the offered width when one is specified and
            // 100 otherwise.
            return new Size(is_width_specified ? width : 100, 10);
        }
    }
}
