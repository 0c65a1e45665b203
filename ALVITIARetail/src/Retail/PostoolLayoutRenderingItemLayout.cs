/*
 * Hosts one planogram control as the cell's only child and sizes the cell from that control's
 * simplified measurements rather than from the layout constraints. LayoutChildren gives the
 * control the whole cell rectangle. SetupCell passes the rendering's postool to the control only
 * when the rendering key changes, then copies the control's measured height into HeightRequest.
 */
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Retail.Ui.PostoolUiModel;
using ALVITIA.Standard;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    public sealed class PostoolLayoutRenderingItemLayout :
        ItemLayout<PostoolLayoutRendering>,
        ISimplifiedMeasureControl
    {
        private readonly PostoolPlanogramControl _planogram_control;

        private PostoolLayoutRendering? _rendering;

        public PostoolLayoutRenderingItemLayout(IWindowContext window_context) : base(window_context, true)
        {
            _planogram_control = new PostoolPlanogramControl(_window_context);

            Children.Add(_planogram_control);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            _planogram_control.Layout(new Rectangle(x, y, width, height));
        }

        protected override void InitializeCell()
        {
        }

        protected override void SetupCell(PostoolLayoutRendering rendering)
        {
            // Skips all work when the key is unchanged, including null to null on first use, so
            // binding the same rendering again does not reload the planogram.
            if (_rendering?.Key == rendering?.Key)
                return;
            _rendering = rendering;

            _planogram_control.SetPostool(rendering?.Postool, true);

            HeightRequest = _planogram_control.SimplifiedMeasureHeight;
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            // The constraints are ignored; a control without simplified measures yields a zero
            // size.
            if (_planogram_control is ISimplifiedMeasureControl c)
                return new SizeRequest(new Size(c.SimplifiedMeasureWidth, c.SimplifiedMeasureHeight));
            return new SizeRequest(new Size(0, 0));
        }

        public double SimplifiedMeasureWidth => _planogram_control.SimplifiedMeasureWidth;

        public double SimplifiedMeasureHeight => _planogram_control.SimplifiedMeasureHeight;
    }
}
