/*
 * Creates layouts for character lists and measures characters. Measurements go through a static
 * cache keyed by the character and the paint's UniqueIdentifier, so each pair is measured once and
 * the result is shared by every context instance.
 */
using ALVITIA.Standard;

namespace ALVITIA.Skia.Text
{
    public sealed class TextRenderingContext
    {
        #region _

        private static readonly Cache<(char, string), TextCharacterMeasurement> _cache_measure = Cache.Create<(char, string), TextCharacterMeasurement>();

        #endregion


        internal TextCharacterMeasurement Measure(Wrapper wrapper, TextCharacter character)
        {
            return _cache_measure.Get(wrapper, (character.Character, character.Paint.UniqueIdentifier), tuple => new TextCharacterMeasurement(character.Paint.MeasureCharacter(character.Character)));
        }

        public TextLayout CreateLayout(TextCharacterList text, TextPaint paint, TextLayoutConstraints constraints)
        {
            return new TextLayout(this, text, paint, constraints);
        }
    }
}
