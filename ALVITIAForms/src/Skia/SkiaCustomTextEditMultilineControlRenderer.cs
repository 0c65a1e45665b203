/*
 * Draws the multiline text edit control's text word-wrapped and vertically centred, using the
 * renderer's default text paint, inside bounds inset horizontally by a fixed padding. It asks for
 * 200 wide by the base element height and can be focused. It ignores drags and the wheel, and it
 * raises the element's Clicked through the button controller when a left click is released.
 */
using ALVITIA.Forms;
using ALVITIA.Skia.Text;
using Xamarin.Forms;

namespace ALVITIA.Skia
{
    public class SkiaCustomTextEditMultilineControlRenderer : SkiaVisualElementRenderer<CustomTextEditMultilineControl>
    {
        /// <summary>
        /// This inset is applied on both the left and the right, so a control 200 wide leaves 180
        /// for text.
        /// </summary>
        private static float PADDING_X = 10f;
        private readonly SimplifiedTextRendering _text_rendering;

        public SkiaCustomTextEditMultilineControlRenderer(SkiaPlatform platform, CustomTextEditMultilineControl element)
            : base(platform, element)
        {
            _text_rendering = new SimplifiedTextRendering(_textpaint_default);
        }

        protected override void _draw(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
        {
            var font_params = _textpaint_default;
            var text = this.Element.Text;
            var text_bounds = bounds;
            // Inflating by a negative amount shrinks the rectangle on both sides and leaves its
            // height unchanged.
            text_bounds.Inflate(-PADDING_X, 0);
            _text_rendering.Draw(canvas, text_bounds, font_params, text, LineBreakMode.WordWrap, TextAlignment.Start, TextAlignment.Center);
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
            ((IButtonController)Element).SendClicked();
            return true;
        }
    }
}
