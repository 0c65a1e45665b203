/*
 * Draws a check box as a square centred in the element's bounds and reports a fixed 24 by 24
 * desired size. It toggles the element's Checked value when a left click is released, and dragging
 * and wheel input do not hit it.
 */
using ALVITIA.Forms;
using Xamarin.Forms;

namespace ALVITIA.Skia
{
    public class SkiaCheckBoxControlRenderer : SkiaVisualElementRenderer<CheckBoxControl>
    {
        public SkiaCheckBoxControlRenderer(SkiaPlatform platform, CheckBoxControl element)
            : base(platform, element)
        {
        }

        protected override void _draw(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
        {
            float margin = 3;
            // The square's side is the height minus both margins, and this left edge centres it.
            // With width 100 and height 24 the square is 18 wide and spans from 41 to 59 from the
            // left, around the centre at 50.
            float l = bounds.Left + ((bounds.Width - bounds.Height + margin * 2) / 2);
            float t = bounds.Top + margin;
            float w = bounds.Height - margin * 2;
            float h = bounds.Height - margin * 2;
            var newbounds = new DrawRect(l, t, l + w, t + h);

            var is_checked = this.Element.Checked;
            canvas.DrawCheckbox(newbounds, is_checked, HardcodedStyles.ColorCheckboxActiveForeground, HardcodedStyles.ColorCheckboxActiveBackground);
        }

        protected override Size _getDesiredSize(int width, int height, bool is_width_specified, bool is_height_specified)
        {
            return new Size(24, 24);
        }

        protected override bool _canHitTest(HitTestPurposeKind purpose)
        {
            if (purpose == HitTestPurposeKind.BUTTON_LEFT_DRAG || purpose == HitTestPurposeKind.WHEEL)
                return false;
            return true;
        }

        protected override bool _handleMouseLeftDown(DrawPoint p)
        {
            // The press is accepted without changing state; the toggle happens on release.
            return true;
        }

        protected override bool _handleMouseLeftUp(DrawPoint p)
        {
            Element.Checked = !Element.Checked;
            return true;
        }
    }
}
