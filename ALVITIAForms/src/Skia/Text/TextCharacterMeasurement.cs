/*
 * Immutable holder for a character's measured integer size, as produced and cached by
 * TextRenderingContext.Measure.
 */
namespace ALVITIA.Skia.Text
{
    public sealed class TextCharacterMeasurement
    {
        #region _

        private readonly DrawSizeI _size;

        #endregion

        public TextCharacterMeasurement(DrawSizeI size)
        {
            _size = size;
        }

        public DrawSizeI Size => _size;
    }
}
