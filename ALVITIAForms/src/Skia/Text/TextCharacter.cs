/*
 * Holds one character together with its paint, its measured size and its laid-out rectangle. The
 * measurement is taken once in the constructor through the context's cache. The layout starts
 * empty and is replaced later through SetLayout.
 */
using System;

namespace ALVITIA.Skia.Text
{
    public sealed class TextCharacter
    {
        #region _

        private readonly char _character;
        private readonly string _string;

        private readonly TextPaint _paint;
        private readonly TextRenderingContext _context;
        private readonly TextCharacterMeasurement _measurement;

        private readonly bool _is_real;

        private TextCharacterLayout _layout;

        #endregion

        public TextCharacter(char character, TextPaint paint, TextRenderingContext context, bool is_real)
        {
            _character = character;
            _string = character.ToString();

            _paint = paint;
            _context = context;

            // Runs after _character and _paint are set, because Measure reads both back from this
            // object to build its cache key and measure.
            _measurement = context.Measure(paint.Wrapper, this);

            _is_real = is_real;

            // Empty until a layout assigns a rectangle, so Layout.Rect is only meaningful after
            // SetLayout.
            _layout = new TextCharacterLayout();
        }

        public char Character => _character;
        public string String => _string;

        public TextPaint Paint => _paint;
        public TextRenderingContext Context => _context;
        public TextCharacterMeasurement Measurement => _measurement;
        public TextCharacterLayout Layout => _layout;

        public bool IsReal => _is_real;

        public void SetLayout(TextCharacterLayout layout)
        {
            _layout = layout;
        }

        public string Print()
        {
            return $"char = {_character}, size = {_measurement.Size}";
        }
    }
}
