/*
 * Draws a formatted text control as one plain string made of the spans' texts, each passed through
 * Translate and joined without separators. The string is cached in _text, built in the constructor
 * and rebuilt when Text or FormattedText changes. It is drawn with the element's line break mode
 * and alignments. The desired size is measured from a string built afresh the same way on each
 * call.
 */
using System.ComponentModel;
using System.Linq;
using ALVITIA.Forms;
using ALVITIA.Skia.Text;
using Xamarin.Forms;

namespace ALVITIA.Skia
{
    public class SkiaFormattedTextRenderer : SkiaVisualElementRenderer<FormattedTextControl>
    {
        private readonly SimplifiedTextRendering _text_rendering;
        /// <summary>
        /// Joined span text used by _draw. It is empty when the element has no formatted text.
        /// </summary>
        private string _text;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="platform">Platform.</param>
        /// <param name="element">Element.</param>
        public SkiaFormattedTextRenderer(SkiaPlatform platform, FormattedTextControl element)
            : base(platform, element)
        {
            _text_rendering = new SimplifiedTextRendering(_textpaint_default);
            _updateFormattedText();
        }

        protected override void _elementPropertyChanged(PropertyChangedEventArgs e)
        {
            base._elementPropertyChanged(e);
            switch (e.PropertyName)
            {
                // Either property name rebuilds the string from the current FormattedText.
                case nameof(FormattedTextControl.Text):
                case nameof(FormattedTextControl.FormattedText):
                    _updateFormattedText();
                    break;
            }
        }

        private void _updateFormattedText()
        {
            // If Translate returns "Total: " and "42" for two spans, the result is "Total: 42". A
            // null FormattedText yields an empty string.
            this._text = this.Element.FormattedText?.Spans.Select((span) => span.Text.Translate()).Join("") ?? string.Empty;
        }

        protected override void _draw(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
        {
            var font_params = _textpaint_default;
            _text_rendering.Draw(canvas, bounds, font_params, _text, this.Element.LineBreakMode, this.Element.HorizontalTextAlignment, this.Element.VerticalTextAlignment);
        }

        protected override Size _getDesiredSize(int width, int height, bool is_width_specified, bool is_height_specified)
        {
            var font_params = _textpaint_default;
            var text = this.Element.FormattedText?.Spans.Select((span) => span.Text.Translate()).Join("") ?? string.Empty;
            return _text_rendering.GetDesiredSize(font_params,
                text,
                this.Element.LineBreakMode,
                this.Element.HorizontalTextAlignment,
                this.Element.VerticalTextAlignment,
                width,
                height,
                is_width_specified,
                is_height_specified);
        }
    }
}
