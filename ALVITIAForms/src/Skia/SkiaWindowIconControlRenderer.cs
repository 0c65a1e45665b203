/*
 * Draws a window caption glyph as a white filled path. The path data is chosen by the element's
 * Kind and uses a box about 10 units wide. It is scaled to a square area the size of FontSize,
 * centred in the bounds.
 */
using ALVITIA.Forms;
using Xamarin.Forms;
using ALVITIA.Skia;

namespace ALVITIA.Skia {
    public class SkiaWindowIconControlRenderer : SkiaVisualElementRenderer<WindowIconControl> {

        public SkiaWindowIconControlRenderer( SkiaPlatform platform, WindowIconControl element ) : base( platform, element ) {
        }

        protected override void _draw( ICanvas canvas, DrawInfo draw_info, DrawRect bounds ) {
            DrawRect rect = bounds;

            // Centring example: bounds 40 by 30 with FontSize 16 inset 12 px on each side and 7 px
            // top and bottom, giving a 16 by 16 box. A side already smaller than the icon keeps
            // the full bounds.
            float iconsize = (float)Element.FontSize;
            if (bounds.Width > iconsize ) {
                rect.Inflate( -(bounds.Width-iconsize)/2, 0f );
            }
            if ( bounds.Height > iconsize ) {
                rect.Inflate( 0f, -(bounds.Height - iconsize )/2 );
            }

            DrawPath draw_path = null;
            switch ( Element.Kind ) {
                case WindowIconControlKind.CLOSE:
                    draw_path = DrawPath.ParseSvgPathData( "M 10.009,1.704 L 8.331,0.026 5.03,3.327 1.703,0 0,1.704 3.326,5.031 0.025,8.332 1.703,10.009 5.004,6.708 8.305,10.009 10.009,8.305 6.708,5.005" );
                break;
                case WindowIconControlKind.RESTORE_OR_MAX:
                    // The window state is read on every draw, so this glyph changes only when the
                    // control is redrawn.
                    if ( _platform.SkiaWindow.GetWindowIsMaximized() ) {
                        draw_path = DrawPath.ParseSvgPathData( "M0,10L0,3 3,3 3,0 10,0 10,2 4,2 4,3 7,3 7,6 6,6 6,5 1,5 1,10z M1,10L7,10 7,7 10,7 10,2 9,2 9,6 6,6 6,9 1,9z" );
                    } else {
                        draw_path = DrawPath.ParseSvgPathData( "M0,0L0,9 9,9 9,0 0,0 0,3 8,3 8,8 1,8 1,3z" );
                    }
                    break;
                case WindowIconControlKind.MIN:
                    draw_path = DrawPath.ParseSvgPathData( "M0,6L0,9 9,9 9,6 0,6z");
                break;
            }
            if ( draw_path != null ) {
                // Scale first and then translate; the other order would scale the translation too.
                // A 16 px box gives a factor of 1.6.
                draw_path.Transform( DrawMatrix.MakeScale( rect.Width / 10, rect.Height / 10 ) );
                draw_path.Transform( DrawMatrix.MakeTranslation( rect.Left, rect.Top ) );
                canvas.DrawPathFill( draw_path, Color.White );
            }
        }

        protected override bool _handleMouseLeftDown( DrawPoint p ) {
            return true;
        }

        protected override bool _handleMouseLeftUp( DrawPoint p ) {
            return true;
        }

    }

}
