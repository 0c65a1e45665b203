/*
 * Draws and measures a TooltipTextControl's text like the plain text control: null becomes empty
 * and the same paint, line break mode and alignments are used for both. The base text colour and
 * font size hooks are overridden to black and 12.
 */
using ALVITIA.Forms;
using ALVITIA.Skia.Text;
using Xamarin.Forms;
using ALVITIA.Skia;

namespace ALVITIA.Skia {
    public class SkiaTooltipTextControlRenderer : SkiaVisualElementRenderer<TooltipTextControl> {

        private readonly SimplifiedTextRendering _text_rendering;

        public SkiaTooltipTextControlRenderer( SkiaPlatform platform, TooltipTextControl element ) : base( platform, element ) {
            _text_rendering = new SimplifiedTextRendering( _textpaint_default );
        }

        protected override void _draw( ICanvas canvas, DrawInfo draw_info, DrawRect bounds ) {
            TextPaint paint = _textpaint_default;
            string text = Element.Text ?? string.Empty;
            // Drawn with the element's own line break mode and both alignments.
            _text_rendering.Draw( canvas, bounds, paint, text, Element.LineBreakMode, Element.HorizontalTextAlignment, Element.VerticalTextAlignment );
        }

        protected override Size _getDesiredSize( int width, int height, bool is_width_specified, bool is_height_specified ) {
            TextPaint paint = _textpaint_default;
            string text = Element.Text ?? string.Empty;
            // Measured with the same settings as drawing, so the tooltip is sized to the text it
            // shows.
            return _text_rendering.GetDesiredSize( paint, text, Element.LineBreakMode, Element.HorizontalTextAlignment, Element.VerticalTextAlignment,
                width, height, is_width_specified, is_height_specified );
        }

        protected override Color _getTextColor() {
            return Color.Black;
        }

        protected override double _getFontSize() {
            return 12;
        }

    }
}
