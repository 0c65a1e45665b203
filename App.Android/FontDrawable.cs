using Android.Graphics;
using Android.Graphics.Drawables;

namespace ALVITIA.PlatformAndroid
{
    /// <summary>
    /// A drawable of one icon-font glyph: the text in the icon font, centred in a square of the
    /// given size (in device-independent pixels) and colour.
    /// </summary>
    public class FontDrawable : Drawable
    {
        private readonly string _text;
        private readonly Paint _paint;
        private readonly int _size;

        public FontDrawable(string text, Color color, int size_dp, Typeface typeface)
        {
            _text = text;
            _size = (int)System.Math.Round(size_dp * Android.App.Application.Context.Resources.DisplayMetrics.Density);
            _paint = new Paint(PaintFlags.AntiAlias) { Color = color, TextSize = _size, TextAlign = Paint.Align.Center };
            _paint.SetTypeface(typeface);
        }

        public override int IntrinsicWidth => _size;

        public override int IntrinsicHeight => _size;

        public override void Draw(Canvas canvas)
        {
            // The baseline is placed so the glyph's ascent and descent are centred vertically.
            float x = Bounds.CenterX();
            float y = Bounds.CenterY() - (_paint.Descent() + _paint.Ascent()) / 2;
            canvas.DrawText(_text, x, y, _paint);
        }
    }
}
