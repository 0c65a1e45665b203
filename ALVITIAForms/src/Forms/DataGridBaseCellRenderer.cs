/*
 * Draws a data-grid cell's text on a Skia canvas. Drawing clips to the cell bounds, shrinks the
 * area by one unit and then by PADDING_X horizontally, and renders the element's translated
 * display text as one tail-truncated line. Border colour and which of the four sides get a border
 * are fixed here. When the cell has focus, a highlight rectangle is added to the deferred draw
 * delegate instead of being drawn at once. The generic subclass only retypes Element.
 */
using System;
using Xamarin.Forms;
using ALVITIA.Skia;
using ALVITIA.Standard;
using ALVITIA.Skia.Text;
using System.Runtime.CompilerServices;

namespace ALVITIA.Forms
{
    public abstract class DataGridBaseCellRenderer : SkiaModelRenderer<DataGridBaseCell>
    {
        /// <summary>
        /// Horizontal inset on each side of the text area, applied after the one-unit inset inside
        /// the border.
        /// </summary>
        protected static readonly float PADDING_X = 5f;

        private readonly SimplifiedTextRendering _text_rendering;

        protected SkiaScrollVertical _scroll;

        /// <summary>
        /// Static, so every renderer shares one reference; the factory builds black, size-12 text
        /// with the default typeface from a Wrapper, and _updateTextPaintDefault resolves it
        /// against this renderer's _wrapper.
        /// </summary>
        protected static readonly Reference<TextPaint> _cache_textpaint_default = Reference.Create<TextPaint>((Wrapper w) => new TextPaint(w, Xamarin.Forms.Color.Black, 12, default(DrawTypeface)));

        protected DataGridBaseCellRenderer(ALVITIA.Skia.SkiaPlatform platform, DataGridBaseCell element)
          : base(platform, element)
        {
            _text_rendering = new SimplifiedTextRendering(_textpaint_default);
        }

        //
        // Summary:
        //     Recalculate the default text paint
        protected override void _updateTextPaintDefault()
        {
            _textpaint_default = _cache_textpaint_default.GetValue(_wrapper);
        }

        /// <summary>
        /// Stores the scroll container so subclasses can read it through the protected _scroll
        /// field.
        /// </summary>
        internal void SetScroll(SkiaScrollVertical scroll)
        {
            _scroll = scroll;
        }

        protected override Xamarin.Forms.Color _getBorderColor()
        {
            return HardcodedStyles.ColorDataGridCellBorderNormal;
        }

        protected override ValueTuple<bool, bool, bool, bool> _getBorderLocations()
        {
            // Only the second and fourth flags are set, so the base border drawing enables two of
            // the four sides.
            return new ValueTuple<bool, bool, bool, bool>(false, true, false, true);
        }

        protected override void _draw(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
        {
            // The Save/Restore pair keeps the clip from spilling into drawing done after this
            // cell.
            canvas.Save();
            canvas.ClipRect(bounds);
            TextPaint textpaint_default = _textpaint_default;
            DrawRect rect = bounds;
            // Inset inside the border lines first, then narrowed by PADDING_X so text never
            // touches the cell edges.
            rect.Inflate(-1f, -1f);
            DrawRect rect2 = rect;
            rect2.Inflate((0f - PADDING_X), 0f);
            string text = Element.GetTextForDisplay().Translate();
            // Tail truncation keeps long values on one line; text starts at the left of rect2 and
            // is centred vertically.
            _text_rendering.Draw(canvas, rect2, textpaint_default, text, LineBreakMode.TailTruncation, TextAlignment.Start, TextAlignment.Center);
            canvas.Restore();
        }

        protected override void _drawBorder(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
        {
            base._drawBorder(canvas, draw_info, bounds);

            // The highlight is queued on _deferred_draw_func rather than drawn now; the closure
            // captures canvas and bounds from this call.
            if (_has_focus)
            {
                _deferred_draw_func = (Action)Delegate.Combine(_deferred_draw_func, (Action)delegate
                {
                    // Uses the full bounds, not the inset rect, so the highlight sits on the cell
                    // edge.
                    DrawRect rect = new DrawRect(bounds.Left, bounds.Top, bounds.Right, bounds.Bottom);
                    // Read-only columns get a different highlight colour.
                    canvas.DrawRectStroke(rect, Element.Column.ColumnDefinition.IsReadonly == false ? HardcodedStyles.ColorDataGridCellBorderHighlight : HardcodedStyles.ColorDataGridCellBorderHighlightReadonly);
                });
            }
        }

        /// <summary>
        /// Editability follows the column's IsReadonly flag unless a subclass overrides this.
        /// </summary>
        protected virtual bool _canBeEdited()
        {
            return !Element.Column.ColumnDefinition.IsReadonly;
        }

        protected override Xamarin.Forms.VisualElement _getTooltipRootElement(DrawPoint p)
        {
            // The tooltip will round to the edges of the skia control
            return Element.RenderedCell.GridControl;
        }
    }
    public abstract class DataGridBaseCellRenderer<TElement> : DataGridBaseCellRenderer where TElement : DataGridBaseCell
    {
        /// <summary>
        /// The cast holds because the only constructor takes a TElement.
        /// </summary>
        public new TElement Element => (TElement)base.Element;

        public DataGridBaseCellRenderer(ALVITIA.Skia.SkiaPlatform platform, TElement element)
          : base(platform, element)
        {
        }
    }
}
