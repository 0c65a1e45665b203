/*
 * Renders a desktop menu item that draws no content of its own, lets its children paint past its
 * bounds and asks for 200 wide by the base element height. The item works with its menu layout: a
 * press focuses that layout, hovering while the layout is focused shows the item's sub-items, and
 * a release raises the item's Clicked. The item declines to take focus away from a menu base
 * layout renderer.
 */
using ALVITIA.Forms;
using Xamarin.Forms;

namespace ALVITIA.Skia
{
    public class SkiaDesktopMenuItemControlRenderer : SkiaVisualElementRenderer<DesktopMenuItemControl>
    {
        public SkiaDesktopMenuItemControlRenderer(SkiaPlatform platform, DesktopMenuItemControl element)
            : base(platform, element)
        {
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
            // The background is grown by one unit on each side. The border keeps its top-left
            // corner but loses one unit on the right and the bottom.
            var newbounds = new DrawRect(bounds.Left - 1, bounds.Top - 1, bounds.Right + 1, bounds.Bottom + 1);
            base._drawBackground(canvas, draw_info, newbounds);
        }

        protected override void _drawBorder(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
        {
            var newbounds = new DrawRect(bounds.Left, bounds.Top, bounds.Right - 1, bounds.Bottom - 1);
            base._drawBorder(canvas, draw_info, newbounds);
        }

        protected override void _drawChildren(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
        {
            base._drawChildren(canvas, draw_info, bounds);
        }

        protected override Size _getDesiredSize(int width, int height, bool is_width_specified, bool is_height_specified)
        {
            return new Size(200, AppStyleBase.BaseElementHeight);
        }

        protected override bool _canHitTest(HitTestPurposeKind purpose)
        {
            if (purpose == HitTestPurposeKind.BUTTON_LEFT_DRAG || purpose == HitTestPurposeKind.WHEEL)
                return false;
            return true;
        }

        protected override bool _wouldGrabFocusFrom(SkiaBaseRenderer focused_renderer)
        {
            // While a menu base layout renderer holds focus the item does not grab it, so the menu
            // stays focused while its items are used.
            return !(focused_renderer is SkiaDesktopMenuBaseLayoutRenderer);
        }

        protected override void _handleHover(DrawPoint p, bool value)
        {
            // Sub-items open on hover only after the menu has been activated, for example by a
            // press on an item. Leaving the item, with value false, does nothing.
            if (value && Element.Item.Layout.IsFocusedFromRenderer())
                DesktopMenuBaseLayout.ShowSubItems(Element.Item);
        }

        protected override bool _checkHitTest(HitTestPurposeKind purpose, DrawPoint p)
        {
            return base._checkHitTest(purpose, p);
        }

        protected override bool _handleMouseLeftDown(DrawPoint p)
        {
            // The first press activates the menu by focusing its layout; later presses leave it as
            // it is.
            if (!Element.Item.Layout.IsFocusedFromRenderer())
                Element.Item.Layout.SendFocusedFromRenderer();
            return true;
        }

        protected override bool _handleMouseLeftUp(DrawPoint p)
        {
            ((IButtonController)Element).SendClicked();
            return true;
        }
    }
}
