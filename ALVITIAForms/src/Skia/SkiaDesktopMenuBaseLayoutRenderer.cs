/*
 * Renders the desktop menu's base layout, which draws no content of its own and lets its children
 * paint outside its bounds. The constructor gives the element two delegates over the renderer's
 * focus flag, one to set it and one to read it, and losing focus is reported back to the element.
 * The layout takes part in hit testing only for focus purposes.
 */
using ALVITIA.Forms;
using Xamarin.Forms;

namespace ALVITIA.Skia
{
    public class SkiaDesktopMenuBaseLayoutRenderer : SkiaVisualElementRenderer<DesktopMenuBaseLayout>
    {
        public SkiaDesktopMenuBaseLayoutRenderer(SkiaPlatform platform, DesktopMenuBaseLayout element)
            : base(platform, element)
        {
            this.Element.RequestFocusFunc = () => _has_focus = true;
            this.Element.IsFocusedFunc = () => _has_focus;
        }

        protected override bool _getChildrenClippedToBounds()
        {
            return false;
        }

        protected override void _draw(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
        {
        }

        protected override void _drawBackground(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
        {
            // The background is grown by one unit on every side. The border below is moved one
            // unit up and left and keeps its size.
            var newbounds = new DrawRect(bounds.Left - 1, bounds.Top - 1, bounds.Right + 1, bounds.Bottom + 1);
            base._drawBackground(canvas, draw_info, newbounds);
        }

        protected override void _drawBorder(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
        {
            var newbounds = new DrawRect(bounds.Left - 1, bounds.Top - 1, bounds.Right - 1, bounds.Bottom - 1);
            base._drawBorder(canvas, draw_info, newbounds);
        }

        protected override void _drawChildren(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
        {
            base._drawChildren(canvas, draw_info, bounds);
        }

        protected override bool _canHitTest(HitTestPurposeKind purpose)
        {
            switch (purpose)
            {
                // Only FOCUS_VIEW and FOCUS_FIRST hit, so pointer purposes such as hover, drag and
                // wheel are not taken by the layout.
                case HitTestPurposeKind.FOCUS_VIEW:
                case HitTestPurposeKind.FOCUS_FIRST:
                    return true;
                default:
                    return false;
            }
        }

        protected override void _handleUnfocus()
        {
            // Passes the loss of focus on to the element.
            this.Element.SendUnfocusedFromRenderer();
        }
    }
}
