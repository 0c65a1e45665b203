/*
 * Draws and measures a plain string without editing support. The last TextCharacterList is kept
 * between calls and rebuilt only when the paint or the text differs from the previous call. Each
 * Draw or GetDesiredSize call builds a fresh layout from that list through a private
 * TextRenderingContext.
 */
using ALVITIA.Skia.Text;
using Xamarin.Forms;

namespace ALVITIA.Skia.Text
{
    public sealed class SimplifiedTextRendering
    {
        #region _

        private readonly TextRenderingContext _text_context;

        private TextCharacterList _text_characters;

        #endregion

        /// <summary>
        /// Starts from an empty list so the first MatchesPlainText check has something to compare
        /// against.
        /// </summary>
        public SimplifiedTextRendering(TextPaint paint)
        {
            _text_context = new TextRenderingContext();
            _text_characters = TextCharacterList.Empty(_text_context, paint);
        }

        public void Draw(ICanvas canvas, DrawRect bounds, TextPaint paint, string s, LineBreakMode line_break_mode, TextAlignment alignment_horizontal, TextAlignment alignment_vertical)
        {
            if (!_text_characters.MatchesPlainText(paint, s))
            {
                _text_characters = TextCharacterList.FromPlainText(_text_context, paint, s);
                if (TextRenderingConfig.DEBUG_RENDER)
                    Log.RemoveLater(_text_characters.Print());
            }

            // Bounds are truncated to int and both dimensions count as given, e.g. a 99.7 by 20.4
            // box lays out at 99 by 20.
            var constraints = new TextLayoutConstraints(line_break_mode, alignment_horizontal, alignment_vertical, (int)bounds.Width, (int)bounds.Height, is_width_specified: true, is_height_specified: true);

            _text_context
                .CreateLayout(_text_characters, paint, constraints)
                .Draw(canvas, bounds.Location, new TextDrawConstraints(false, 1));
        }

        public Size GetDesiredSize(TextPaint paint, string s, LineBreakMode line_break_mode, TextAlignment alignment_horizontal, TextAlignment alignment_vertical, int width, int height, bool is_width_specified, bool is_height_specified)
        {
            if (!_text_characters.MatchesPlainText(paint, s))
            {
                _text_characters = TextCharacterList.FromPlainText(_text_context, paint, s);
                if (TextRenderingConfig.DEBUG_RENDER)
                    Log.RemoveLater(_text_characters.Print());
            }

            // Unlike Draw, the caller decides whether width and height constrain the layout, which
            // lets this report a natural size.
            var constraints = new TextLayoutConstraints(line_break_mode, alignment_horizontal, alignment_vertical, width, height, is_width_specified, is_height_specified);
            var layout = _text_context.CreateLayout(_text_characters, paint, constraints);
            return layout.ContentSize.ToFormsSize();
        }
    }
}
