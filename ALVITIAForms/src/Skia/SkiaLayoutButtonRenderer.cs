/*
 * Renders a button that paints nothing of its own and turns a left press-and-release into the
 * element's Clicked event. It takes part in focus and click hit testing but declines drag and
 * wheel. Its desired size is fixed regardless of the space offered.
 */
using ALVITIA.Forms;
using ALVITIA.Skia;
using Xamarin.Forms;

namespace ALVITIA.Skia
{
    public class SkiaLayoutButtonRenderer : SkiaVisualElementRenderer<LayoutButton>
    {
        public SkiaLayoutButtonRenderer(SkiaPlatform platform, LayoutButton element)
            : base(platform, element)
        {
        }

        protected override void _draw(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
        {
        }

        protected override Size _getDesiredSize(int width, int height, bool is_width_specified, bool is_height_specified)
        {
            // The width is always 200. The height follows the app style's base element height, and
            // any offered width or height is ignored.
            return new Size(200, AppStyleBase.BaseElementHeight);
        }

        protected override bool _isFocusableInputElement()
        {
            return true;
        }

        protected override bool _canHitTest(HitTestPurposeKind purpose)
        {
            // Drag and wheel purposes return false, so this element is not a target for those
            // gestures.
            if (purpose == HitTestPurposeKind.BUTTON_LEFT_DRAG
                || purpose == HitTestPurposeKind.WHEEL)
            {
                return false;
            }
            return true;
        }

        protected override bool _handleMouseLeftDown(DrawPoint p)
        {
            // The press is accepted without action, and the click fires only on release.
            return true;
        }

        protected override bool _handleMouseLeftUp(DrawPoint p)
        {
            ((IButtonController)Element).SendClicked();

            return true;
        }
    }
}
