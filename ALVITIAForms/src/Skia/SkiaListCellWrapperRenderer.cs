/*
 * Renders a list cell wrapper that draws nothing itself and raises the element's Tapped event on a
 * left-button release. Cells whose bounds miss the rectangle in the draw info are skipped. Drag
 * and wheel are not hit-tested here.
 */
using ALVITIA.Forms;
using ALVITIA.Skia;
using Xamarin.Forms;

namespace ALVITIA.Skia
{
    public class SkiaListCellWrapperRenderer : SkiaVisualElementRenderer<ListCellWrapper_Flat>
    {
        public SkiaListCellWrapperRenderer(SkiaPlatform platform, ListCellWrapper_Flat element)
            : base(platform, element)
        {
        }

        protected override void _draw(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
        {
        }

        protected override bool _shouldDraw(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
        {
            // This skips drawing a cell whose bounds do not intersect draw_info.Rect, for example
            // a cell scrolled outside that rectangle.
            return bounds.IntersectsWith(draw_info.Rect);
        }

        protected override bool _canHitTest(HitTestPurposeKind purpose)
        {
            // Returning false for drag and wheel leaves those gestures to other elements.
            if (purpose == HitTestPurposeKind.BUTTON_LEFT_DRAG
                || purpose == HitTestPurposeKind.WHEEL)
            {
                return false;
            }
            return true;
        }

        protected override bool _handleMouseLeftDown(DrawPoint p)
        {
            return true;
        }

        protected override bool _handleMouseLeftUp(DrawPoint p)
        {
            // The tap fires on release; the matching press handler only accepts the event.
            Element.SendTapped();

            return true;
        }
    }
}
