/*
 * Renders a plain page using only the behavior inherited from SkiaVisualElementRenderer.
 */
using Xamarin.Forms;
using ALVITIA.Skia;

namespace ALVITIA.Skia
{
    public class SkiaPageRenderer : SkiaVisualElementRenderer<Page>
    {
        public SkiaPageRenderer(SkiaPlatform platform, Page element)
            : base(platform, element)
        {
        }
    }
}
