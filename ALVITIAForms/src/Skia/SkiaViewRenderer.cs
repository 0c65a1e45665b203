/*
 * Renders a plain Xamarin.Forms View through the generic Skia element renderer.
 */
using Xamarin.Forms;

namespace ALVITIA.Skia
{
    public class SkiaViewRenderer : SkiaVisualElementRenderer<View>
    {
        public SkiaViewRenderer(SkiaPlatform platform, View e) : base(platform, e)
        {
        }
    }
}
