/*
 * Draws a SelectBox as its display text, word-wrapped, vertically centred and inset 10 px on each
 * side, at a fixed desired size of 200 by the base element height. Releasing the left button
 * raises the element's Clicked through IButtonController; the press only claims the event. Drag
 * and wheel purposes are not hit-tested here.
 */
using ALVITIA.Forms;
using ALVITIA.Skia.Text;
using Xamarin.Forms;
using ALVITIA.Skia;

namespace ALVITIA.Skia {
    public class SkiaSelectBoxRenderer : SkiaVisualElementRenderer<SelectBox> {

        /// <summary>
        /// Applied on each side: a 200 px wide box leaves 180 px for the text.
        /// </summary>
        private static float PADDING_X = 10;

        private readonly SimplifiedTextRendering _text_rendering;

        public SkiaSelectBoxRenderer( SkiaPlatform platform, SelectBox element ) : base( platform, element ) {
            _text_rendering = new SimplifiedTextRendering( _textpaint_default );
        }

        protected override void _draw( ICanvas canvas, DrawInfo draw_info, DrawRect bounds ) {
            TextPaint paint = _textpaint_default;
            string text = Element.TextForDisplay;
            DrawRect bounds2 = bounds;
            bounds2.Inflate( -PADDING_X, 0 );
            _text_rendering.Draw( canvas, bounds2, paint, text, LineBreakMode.WordWrap, TextAlignment.Start, TextAlignment.Center );
        }

        protected override Size _getDesiredSize( int width, int height, bool is_width_specified, bool is_height_specified ) {
            return new Size( 200, AppStyleBase.BaseElementHeight );
        }

        protected override bool _isFocusableInputElement() {
            return true;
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

        /// <summary>
        /// The click fires on release, not on press.
        /// </summary>
        protected override bool _handleMouseLeftUp( DrawPoint p ) {
            ( (IButtonController)Element ).SendClicked();
            return true;
        }

    }

}
