/*
 * Draws a caption cell's text with Skia, clipped to the cell, inset horizontally, vertically
 * centered, start-aligned and truncated at the tail. The text paint combines the renderer's text
 * color with a fixed size of 12. When the cell has focus, a highlight outline is queued as a
 * deferred draw action instead of being drawn at once; the caption row renderer gathers it through
 * GetDeferredDrawFunc. The generic subclass only retypes Element for concrete cell renderers.
 */
namespace ALVITIA.Forms
{
    using System.Numerics;
    using ALVITIA.Skia;
    using ALVITIA.Skia.Text;

    public abstract class DataGridCaptionCellRenderer : SkiaModelRenderer<DataGridCaptionCell>
    {
        /// <summary>
        /// Horizontal inset applied on each side of the text.
        /// </summary>
        protected static readonly float PADDING_X = 5f;
        private readonly SimplifiedTextRendering _text_rendering;

        protected DataGridCaptionCellRenderer(SkiaPlatform platform, DataGridCaptionCell element) 
            : base(platform, element)
        {
            // Built with the paint present at construction; _draw passes the current
            // _textpaint_default on every call, so the paint actually used follows later updates.
            _text_rendering = new SimplifiedTextRendering(_textpaint_default);
        }

        protected override void _updateTextPaintDefault()
        {
            _textpaint_default = new TextPaint(_wrapper, this._getTextColor(), _getFontSize());
        }

        protected override double _getFontSize()
        {
            return 12;
        }

        protected override void _draw(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
        {
            // Save and Restore bracket the clip, so the clip to this cell does not remain on the
            // canvas for later drawing.
            canvas.Save();
            canvas.ClipRect(bounds);

            TextPaint textpaint = _textpaint_default;
            DrawRect text_bounds = bounds;
            // A negative inflate narrows the rectangle by PADDING_X on the left and on the right:
            // a cell 100 wide leaves 90 for text, with the height unchanged.
            text_bounds.Inflate(-PADDING_X, 0f);
            string str = Element.GetText();
            _text_rendering.Draw(canvas, text_bounds, textpaint, str, Xamarin.Forms.LineBreakMode.TailTruncation, Xamarin.Forms.TextAlignment.Start, Xamarin.Forms.TextAlignment.Center);

            canvas.Restore();
        }

        protected override void _drawBorder(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
        {
            base._drawBorder(canvas, draw_info, bounds);
            if (_has_focus)
            {
                // Appended with +=, so several actions may collect in the delegate; the lambda
                // captures this canvas and these bounds for when it runs.
                _deferred_draw_func += () => 
                {
                    DrawRect r = new DrawRect(bounds.Left, bounds.Top, bounds.Right, bounds.Bottom);
                    canvas.DrawRectStroke(r, HardcodedStyles.ColorDataGridCellBorderHighlight, 1f, false);
                };
            }
        }

        /// <summary>
        /// Tooltip placement is rooted at the grid control, because the cell model is not a visual
        /// element.
        /// </summary>
        protected override Xamarin.Forms.VisualElement _getTooltipRootElement(DrawPoint p)
        {
            return Element.GridControl;
        }
    }

    public abstract class DataGridCaptionCellRenderer<TElement> : DataGridCaptionCellRenderer
        where TElement : DataGridCaptionCell
    {
        public DataGridCaptionCellRenderer(SkiaPlatform platform, TElement element)
            : base(platform, element)
        {
        }

        /// <summary>
        /// Hides the base Element with a cast that holds because the constructor accepts only a
        /// TElement.
        /// </summary>
        public new TElement Element => (TElement)base.Element;
    }
}
