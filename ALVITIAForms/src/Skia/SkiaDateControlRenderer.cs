/*
 * Shows a date control's text on one line, truncated at the tail and vertically centred, in the
 * element's horizontal alignment and inset by a fixed padding on both sides. It asks for 200 wide
 * by the base element height and ignores drags and the wheel. It opens the element's dialog when a
 * left click is released.
 */
using ALVITIA.Forms;
using ALVITIA.Skia.Text;
using Xamarin.Forms;

namespace ALVITIA.Skia
{
    public class SkiaDateControlRenderer : SkiaVisualElementRenderer<DateControl>
    {
        private static float PADDING_X = 10f;
        private readonly SimplifiedTextRendering _text_rendering;

        public SkiaDateControlRenderer(SkiaPlatform platform, DateControl element)
            : base(platform, element)
        {
            _text_rendering = new SimplifiedTextRendering(_textpaint_default);
        }

        protected override void _draw(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
        {
            var font_params = _textpaint_default;
            var text_bounds = bounds;
            text_bounds.Inflate(-PADDING_X, 0);
            // A null Text is drawn as an empty string.
            string text = this.Element.Text ?? string.Empty;
            _text_rendering.Draw(canvas, text_bounds, font_params, text, LineBreakMode.TailTruncation, this.Element.HorizontalTextAlignment, TextAlignment.Center);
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

        protected override bool _handleMouseLeftDown(DrawPoint p)
        {
            return true;
        }

        protected override bool _handleMouseLeftUp(DrawPoint p)
        {
            // The dialog opens on release; the press handler only accepts the input.
            Element.SendOpenDialog();
            return true;
        }
    }
}
