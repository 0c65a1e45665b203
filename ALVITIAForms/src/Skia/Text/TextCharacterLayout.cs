/*
 * Holds the rectangle a laid-out character occupies, stored per character via SetLayout.
 */
namespace ALVITIA.Skia.Text
{
    public readonly struct TextCharacterLayout
    {
        private readonly DrawRect _rect;

        public TextCharacterLayout(DrawRect rect)
        {
            _rect = rect;
        }

        public DrawRect Rect => _rect;
    }
}
