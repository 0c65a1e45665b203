/*
 * Draws a TimeControl as its text on a single tail-truncated line, inset 10 px per side, aligned
 * horizontally as the element says and vertically centred, at a fixed desired size of 200 by the
 * base element height. Releasing the left button asks the element to open its dialog; the press
 * only claims the event. Drag and wheel purposes are not hit-tested, so those events are not taken
 * here.
 */
using ALVITIA.Forms;
using ALVITIA.Skia.Text;
using Xamarin.Forms;
using ALVITIA.Skia;

namespace ALVITIA.Skia {
    public class SkiaTimeControlRenderer : SkiaVisualElementRenderer<TimeControl> {

        private static float PADDING_X = 10;

        private readonly SimplifiedTextRendering _text_rendering;

        public SkiaTimeControlRenderer( SkiaPlatform platform, TimeControl element ) : base( platform, element ) {
            _text_rendering = new SimplifiedTextRendering( _textpaint_default );
        }

        protected override void _draw( ICanvas canvas, DrawInfo draw_info, DrawRect bounds ) {
            TextPaint paint = _textpaint_default;
            DrawRect bounds2 = bounds;
            bounds2.Inflate( -PADDING_X, 0 );
            // A null Text draws as empty.
            string text = Element.Text ?? string.Empty;
            _text_rendering.Draw( canvas, bounds2, paint, text, LineBreakMode.TailTruncation, Element.HorizontalTextAlignment, TextAlignment.Center );
        }

        protected override Size _getDesiredSize( int width, int height, bool is_width_specified, bool is_height_specified ) {
            return new Size( 200, AppStyleBase.BaseElementHeight );
        }

        protected override bool _canHitTest( HitTestPurposeKind purpose ) {
            if ( purpose == HitTestPurposeKind.BUTTON_LEFT_DRAG ||
                 purpose == HitTestPurposeKind.WHEEL )
            {
                return false;
            } else {
                return true;
            }
        }

        protected override bool _handleMouseLeftDown( DrawPoint p ) {
            return true;
        }

        protected override bool _handleMouseLeftUp( DrawPoint p ) {
            // The dialog opens on release, not on press.
            Element.SendOpenDialog();
            return true;
        }

    }
}
