/*
 * Draws a font icon into the element's bounds and reports a square desired size. The glyph text,
 * color and font come from the element's FontIcon, and the edge length comes from its SizeRequest.
 */
using ALVITIA.Forms;
using ALVITIA.Logging;
using ALVITIA.Skia;
using Xamarin.Forms;

namespace ALVITIA.Skia
{
    public class SkiaIconControlRenderer : SkiaVisualElementRenderer<IconControl>
    {
        public SkiaIconControlRenderer(SkiaPlatform platform, IconControl element)
            : base(platform, element)
        {
        }

        protected override void _draw(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
        {
            // When no FontIcon is set, nothing is drawn, but layout still reserves the SizeRequest
            // square.
            FontIcon fontIcon = Element.FontIcon;
            if (!(fontIcon is null))
            {
                canvas.DrawIcon(
                    Wrapper,
                    bounds,
                    fontIcon.CompiledText,
                    fontIcon.Color,
                    Element.SizeRequest,
                    fontIcon.FontName);
            }
        }

        protected override Size _getDesiredSize(int width, int height, bool is_width_specified, bool is_height_specified)
        {
            // The offered width, height and specified flags are ignored. A SizeRequest of 24
            // always yields 24 by 24.
            return new Size(Element.SizeRequest, Element.SizeRequest);
        }
    }
}
