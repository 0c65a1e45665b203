/*
 * Draws a floating action button as a filled circle with its font icon, sized by the element's
 * Size: 40 for Mini and 56 otherwise, in both width and height. It ignores drags and the wheel and
 * raises the element's Clicked through the button controller when a left click is released.
 */
using ALVITIA.Forms;
using Xamarin.Forms;

namespace ALVITIA.Skia
{
    public class SkiaFloatingActionButtonRenderer : SkiaVisualElementRenderer<FloatingActionButtonControl>
    {
        public SkiaFloatingActionButtonRenderer(SkiaPlatform platform, FloatingActionButtonControl element)
            : base(platform, element)
        {
        }

        protected override void _draw(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
        {
            var icon = this.Element.FontIcon;
            // With no icon only the circle is drawn. Otherwise the icon is drawn at size 24 across
            // the full bounds.
            if (icon != null)
                canvas.DrawIcon(this.Wrapper, bounds, icon.CompiledText, icon.Color, 24, icon.FontName);
        }

        protected override void _drawBackground(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
        {
            // The circle is centred in the bounds with a radius of half the width, so a 56 by 56
            // button gets radius 28 and touches all four edges.
            canvas.DrawCircleFill(new DrawPoint(bounds.MidX, bounds.MidY), bounds.MidX - bounds.Left, _getBackgroundColor());
        }

        protected float _getSize()
        {
            return (Element.Size == FloatingActionButtonSize.Mini
                ? 40
                : 56);
        }

        protected override Size _getDesiredSize(int width, int height, bool is_width_specified, bool is_height_specified)
        {
            var size = _getSize();
            return new Size(size, size);
        }

        protected override bool _canHitTest(HitTestPurposeKind purpose)
        {
            if (purpose == HitTestPurposeKind.BUTTON_LEFT_DRAG || purpose == HitTestPurposeKind.WHEEL)
                return false;
            return true;
        }

        protected override bool _handleMouseLeftDown(DrawPoint p)
        {
            return true;
        }

        protected override bool _handleMouseLeftUp(DrawPoint p)
        {
            ((IButtonController)Element).SendClicked();
            return true;
        }
    }
}
