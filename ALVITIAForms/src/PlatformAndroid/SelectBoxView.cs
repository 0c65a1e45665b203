/*
 * A TextView that draws, on top of its normal text, a small filled black triangle near its right
 * edge, sized from the view's height.
 */
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Canvas = Android.Graphics.Canvas;
using Color = Android.Graphics.Color;

namespace ALVITIA.PlatformAndroid
{
    public class SelectBoxView : TextView
    {
        #region Private Fields

        /// <summary>
        /// Kept from OnSizeChanged; both stay 0 until the first size change.
        /// </summary>
        private int _w;
        private int _h;

        #endregion

        #region Constructors

        public SelectBoxView (Context context) : base (context)
        {
        }

        #endregion

        #region Protected Methods

        protected override void OnSizeChanged (int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged (w, h, oldw, oldh);
            _w = w;
            _h = h;
        }


        protected override void OnDraw (Canvas canvas)
        {
            base.OnDraw (canvas);
            // Every measurement is a fraction of the height. At h 100 and w 300 the points are
            // (256,38), (237,62) and (218,38): a downward-pointing triangle 38 wide and 24 tall,
            // with its right corner 44 pixels from the right edge.
            var fontSize = (float) (0.38 * _h);
            var angleHeight = (float) (0.38 * _h);
            var angleDespazament = (float) (0.44 * _h);
            var angleLength = (float) (0.38 * _h);


            // Triangle
            Path triangle = new Path();
            triangle.MoveTo(_w - angleDespazament, fontSize);
            triangle.LineTo(_w - angleDespazament - angleLength / 2, _h - angleHeight);
            triangle.LineTo(_w - angleDespazament - angleLength, fontSize);
            triangle.LineTo(_w - angleDespazament, fontSize);
            triangle.Close();

            // Paint
            Paint paint = new Paint();
            paint.Color = Color.Black;
            paint.AntiAlias = true;

            //Dibuix
            canvas.DrawPath(triangle, paint);
        }

        #endregion
    }
}
