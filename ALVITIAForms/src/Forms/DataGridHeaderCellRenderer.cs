/*
 * Draws header cells so that adjacent cells in a row with the same non-empty text appear as one
 * merged caption. The leftmost cell of such a run paints across the combined width, and later
 * cells in the run skip painting. The border logic drops the lines between them. Each header cell
 * also carries a dragging handle renderer that is drawn on its right edge.
 */
using System.Collections.Generic;
using ALVITIA.Skia;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
    public sealed class DataGridHeaderCellRenderer : DataGridCaptionCellRenderer<DataGridHeaderCell>
    {
        public DataGridHeaderCellRenderer(SkiaPlatform platform, DataGridHeaderCell element) : base(platform, element)
        {
            // The field initializer below runs before this body, so the list already exists when
            // the handle is added.
            _additional_renderers.Add(new DataGridDraggingHandleRenderer(platform, new DataGridDraggingHandle(element.GridControl, element)));
        }
        #region Additional renderers
        /// <summary>
        /// The same list serves as children for drawing, hit testing, focus search, debugging and
        /// descendant walks.
        /// </summary>
        private readonly List<SkiaBaseRenderer> _additional_renderers = new List<SkiaBaseRenderer>();
        public override IEnumerable<SkiaBaseRenderer> _child_renderers_for_draw => _additional_renderers;
        public override IEnumerable<SkiaBaseRenderer> _child_renderers_for_hittest => _additional_renderers;
        public override IEnumerable<SkiaBaseRenderer> _child_renderers_for_findfocused => _additional_renderers;
        public override IEnumerable<SkiaBaseRenderer> _child_renderers_for_debug => _additional_renderers;
        public override IEnumerable<SkiaBaseRenderer> _child_renderers_for_descendence => _additional_renderers;
        #endregion

        protected override Color _getTextColor()
        {
            return HardcodedStyles.ColorDataGridHeaderForeground;
        }

        protected override Color _getBorderColor()
        {
            return HardcodedStyles.ColorDataGridHeaderBorder;
        }

        private DataGridCaptionCell _neighbor_top => Element.GetNeighborTop();
        private DataGridCaptionCell _neighbor_bottom => Element.GetNeighborBottom();
        private DataGridCaptionCell _neighbor_left => Element.GetNeighborLeft();
        private DataGridCaptionCell _neighbor_right => Element.GetNeighborRight();

        /// <summary>
        /// A cell whose left neighbour has the same non-empty text draws nothing, because the run's
        /// first cell has already painted over it.
        /// </summary>
        protected override void _draw(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
        {
            bool calc_line_left = (_neighbor_left != null) && !string.IsNullOrEmpty(Element.GetText()) && (_neighbor_left.GetText() == Element.GetText());
            bool calc_line_right = (_neighbor_right != null) && !string.IsNullOrEmpty(Element.GetText()) && (_neighbor_right.GetText() == Element.GetText());
            if (!calc_line_left && calc_line_right)
            {
                DataGridCaptionCell caption_cell = _neighbor_right;
                // The width starts with the right neighbour's column and then adds each further
                // neighbour whose text still matches. For "Price" cells of widths 80, 60 and 40,
                // the first cell sums 60 + 40 = 100.
                int width = caption_cell.Column.Width;

                while (true)
                {
                    DataGridCaptionCell neighbor = caption_cell.GetNeighborRight();
                    if (neighbor != null && neighbor.GetText() == Element.GetText())
                    {
                        caption_cell = neighbor;
                        width += caption_cell.Column.Width;
                    }
                    else
                    {
                        break;
                    }
                }
                // The right edge is extended by the summed width, so the first cell's background
                // and text span the whole run.
                DrawRect r = new DrawRect(bounds.Left, bounds.Top, bounds.Right + width, bounds.Bottom);
                base._draw(canvas, draw_info, r);
            }
            else if (!calc_line_left)
            {
                base._draw(canvas, draw_info, bounds);
            }
        }

        /// <summary>
        /// Same rules as the footer for top and bottom. Left and right lines are removed only
        /// between neighbours sharing identical non-empty text, which matches the merging in _draw.
        /// </summary>
        protected override (bool left, bool top, bool right, bool bottom) _getBorderLocations()
        {
            bool calc_line_top = _neighbor_top != null && string.IsNullOrEmpty(Element.GetText());
            bool calc_line_bottom = _neighbor_bottom != null && string.IsNullOrEmpty(_neighbor_bottom.GetText());
            bool calc_line_left = _neighbor_left != null && !string.IsNullOrEmpty(Element.GetText()) && _neighbor_left.GetText() == Element.GetText();
            bool calc_line_right = (_neighbor_right != null) && !string.IsNullOrEmpty(Element.GetText()) && _neighbor_right.GetText() == Element.GetText();

            bool line_left = true;
            bool line_top = true;
            bool line_right = true;
            bool line_bottom = true;
            if (calc_line_top)
            {
                line_top = false;
            }
            if (calc_line_bottom)
            {
                line_bottom = false;
            }
            if (calc_line_left)
            {
                line_left = false;
            }
            if (calc_line_right)
            {
                line_right = false;
            }

            return (line_left, line_top, line_right, line_bottom);
        }

        protected override void _drawChildren(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
        {
            foreach (var item in _child_renderers_for_draw)
            {
                if (item is DataGridDraggingHandleRenderer)
                {
                    // The handle gets a 10-unit strip centred on the cell's right edge, 5 on each
                    // side.
                    DrawRect handle_bounds = new DrawRect(bounds.Right - 5, bounds.Top, bounds.Right + 5, bounds.Bottom);
                    item.SendDraw(canvas, draw_info, handle_bounds);
                }
            }
        }
        protected override bool _canHitTest(HitTestPurposeKind purpose)
        {
            // Left-drag and wheel hit tests pass this cell by, while other purposes such as clicks
            // can hit it.
            if (purpose == HitTestPurposeKind.BUTTON_LEFT_DRAG || purpose == HitTestPurposeKind.WHEEL)
            {
                return false;
            }
            return true;
        }
    }
}
