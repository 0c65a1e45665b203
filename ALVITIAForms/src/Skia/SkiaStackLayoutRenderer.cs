/*
 * Draws a StackLayout only through the base background and border hooks: the background uses the
 * element's own BackgroundColor and the border is transparent, and _draw adds nothing.
 */
using Xamarin.Forms;

namespace ALVITIA.Skia {
    public class SkiaStackLayoutRenderer : SkiaVisualElementRenderer<StackLayout> {

        public SkiaStackLayoutRenderer( SkiaPlatform platform, StackLayout element ) : base( platform, element ) {
        }

        protected override Color _getBackgroundColor() {
            return Element.BackgroundColor;
        }

        protected override Color _getBorderColor() {
            return Color.Transparent;
        }

        protected override void _draw( ICanvas canvas, DrawInfo draw_info, DrawRect bounds ) {
        }

    }
}
