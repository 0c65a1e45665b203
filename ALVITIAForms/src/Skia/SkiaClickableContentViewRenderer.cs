/*
 * Renders a clickable content view that draws nothing of its own and asks for 200 wide by the base
 * element height. It can take input focus and accepts left clicks while ignoring drags and the
 * wheel. Both left-button handlers report the input as handled without acting on it.
 */
using ALVITIA.Forms;
using Xamarin.Forms;

namespace ALVITIA.Skia
{
    public class SkiaClickableContentViewRenderer : SkiaVisualElementRenderer<ClickableContentView>
    {
        public SkiaClickableContentViewRenderer(SkiaPlatform platform, ClickableContentView element)
            : base(platform, element)
        {
        }

        protected override void _draw(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
        {
        }

        protected override Size _getDesiredSize(int width, int height, bool is_width_specified, bool is_height_specified)
        {
            return new Size(200, AppStyleBase.BaseElementHeight);
        }

        protected override bool _isFocusableInputElement()
        {
            return true;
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
            return true;
        }
    }
}
