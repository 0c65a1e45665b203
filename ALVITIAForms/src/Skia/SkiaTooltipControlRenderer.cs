/*
 * Draws a tooltip bubble: a filled, outlined rectangle raised 15 px above the given bounds with a
 * 10 px triangle pointing down from its bottom centre. The base background and border are turned
 * off because _draw paints both itself, and children are drawn with the same 15 px lift so they
 * stay inside the bubble.
 */
using ALVITIA.Forms;
using Xamarin.Forms;
using ALVITIA.Skia;

namespace ALVITIA.Skia {
    public class SkiaTooltipControlRenderer : SkiaVisualElementRenderer<TooltipControl> {

        public SkiaTooltipControlRenderer( SkiaPlatform platform, TooltipControl element ) : base( platform, element ) {
        }

        protected override void _draw( ICanvas canvas, DrawInfo draw_info, DrawRect bounds ) {
            DrawRect bubblebounds = bounds;
            // For bounds from y 100 to 150 the bubble spans 85 to 135 and the pointer tip lands at
            // 145, still inside the original bounds.
            bubblebounds.Offset( 0, -15 );
            canvas.DrawRectFill( bubblebounds, _getBackgroundColor() );
            canvas.DrawRectStroke( bubblebounds, _getBorderColor(), _getBorderLength() );
            DrawPath triangle1 = new DrawPath();
            triangle1.MoveTo( bubblebounds.MidX - 10, bubblebounds.Bottom );
            triangle1.LineTo( bubblebounds.MidX, bubblebounds.Bottom + 10 );
            triangle1.LineTo( bubblebounds.MidX + 10, bubblebounds.Bottom );
            triangle1.Close();
            // The closed, filled triangle is drawn after the rectangle, so it covers the
            // rectangle's border where the pointer joins it.
            canvas.DrawPathFill( triangle1, _getBackgroundColor(), true );
            DrawPath triangle2 = new DrawPath();
            triangle2.MoveTo( bubblebounds.MidX - 10, bubblebounds.Bottom );
            triangle2.LineTo( bubblebounds.MidX, bubblebounds.Bottom + 10 );
            triangle2.LineTo( bubblebounds.MidX + 10, bubblebounds.Bottom );
            // This copy is not closed, so only the two slanted sides are stroked and the pointer's
            // base stays open into the bubble.
            canvas.DrawPathStroke( triangle2, _getBorderColor(), 1, true );
        }

        protected override void _drawBackground( ICanvas canvas, DrawInfo draw_info, DrawRect bounds ) {
            // no background
        }

        protected override void _drawBorder( ICanvas canvas, DrawInfo draw_info, DrawRect bounds ) {
            // no border
        }

        protected override void _drawChildren( ICanvas canvas, DrawInfo draw_info, DrawRect bounds ) {
            DrawRect bounds2 = bounds;
            // Same 15 px lift as the bubble in _draw.
            bounds2.Offset( 0, -15 );
            base._drawChildren( canvas, draw_info, bounds2 );
        }

        protected override Color _getBackgroundColor() {
            return Color.FromHex( "#f8f8f8" );
        }

        protected override Color _getBorderColor() {
            return Color.FromHex( "#2f312e" );
        }

    }

}
