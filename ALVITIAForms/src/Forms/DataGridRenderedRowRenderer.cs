/*
 * Draws one grid row by delegating to renderers for its cells. They are fetched once in the
 * constructor, and the same list serves drawing, hit testing, focus search, debugging and
 * descendant checks. SetScrollVertical must run before the first draw, since drawing reads _scroll
 * with no null check. Each draw first refreshes the row's values if its context changed. It then
 * places every cell in screen space, trims it horizontally to the row area and chains each cell's
 * deferred draw function onto the row's own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using ALVITIA.Skia;

namespace ALVITIA.Forms
{
    public sealed class DataGridRenderedRowRenderer : SkiaModelRenderer<DataGridRenderedRow>
    {
        private readonly List<DataGridBaseCellRenderer> _cell_renderers = new List<DataGridBaseCellRenderer>();
        private SkiaScrollVertical _scroll;

        public override IEnumerable<SkiaBaseRenderer> _child_renderers_for_draw => _cell_renderers;
        public override IEnumerable<SkiaBaseRenderer> _child_renderers_for_hittest => _cell_renderers;
        public override IEnumerable<SkiaBaseRenderer> _child_renderers_for_findfocused => _cell_renderers;
        public override IEnumerable<SkiaBaseRenderer> _child_renderers_for_debug => _cell_renderers;
        public override IEnumerable<SkiaBaseRenderer> _child_renderers_for_descendence => _cell_renderers;

        public DataGridRenderedRowRenderer(SkiaPlatform platform, DataGridRenderedRow element) : base(platform, element)
        {
            var model_cells = Element.Cells;
            var model_cells_length = model_cells.Length;
            for (int i = 0; i < model_cells_length; i++)
            {
                var cell = model_cells[i];
                _cell_renderers.Add(cell.GetRenderer(platform));
            }
        }

        // Overrides

        public void SetScrollVertical(SkiaScrollVertical scroll)
        {
            // The same scroll is handed to every cell renderer, so cells and row compute positions
            // from one offset.
            _scroll = scroll;
            foreach (var cell_renderer in _cell_renderers)
                cell_renderer.SetScroll(scroll);
        }

        /// <summary>
        /// The row has no hit area of its own: a point hits it only if it lies in a rectangle one
        /// of its cells last drew into.
        /// </summary>
        protected override bool _checkHitTest(HitTestPurposeKind purpose, DrawPoint p)
        {
            foreach (var cell_renderer in _cell_renderers)
            {
                if (cell_renderer.BoundsPreviousDraw.Contains(p))
                    return true;
            }
            return false;
        }

        protected override void _doHitTestChildren(IHitTestPurpose purposes, DrawPoint p, HitTestResult res, int depth)
        {
            base._doHitTestChildren(purposes, p, res, depth);
        }

        /// <summary>
        /// Reaction to the draw command.
        /// Draws all cells.
        /// </summary>
        /// <param name="canvas">The canvas to draw on.</param>
        /// <param name="draw_info">Information about purpose for drawing, DPI etc.</param>
        /// <param name="rows_bounds">The limited space to draw on.</param>
        protected override void _drawChildren(ICanvas canvas, DrawInfo draw_info, DrawRect rows_bounds)
        {
            Element.EnsureContextIsCurrent();

            foreach (var cell_renderer in _cell_renderers)
            {
                // CellBounds is a copy in row-area coordinates; offsetting by the area location
                // and then the scroll offset puts it where the cell is drawn.
                var cell_bounds = cell_renderer.Element.RenderedCell.CellBounds;
                cell_bounds.Offset(rows_bounds.Location);
                cell_bounds.Offset(_scroll.GetScrollOffset());
                // Only left and right are trimmed; for example, if the area starts at x 10 and a
                // scrolled cell starts at x 5, it is drawn from x 10, while top and bottom stay as
                // computed.
                if (cell_bounds.Left < rows_bounds.Left)
                    cell_bounds.Left = rows_bounds.Left;
                if (cell_bounds.Right > rows_bounds.Right)
                    cell_bounds.Right = rows_bounds.Right;
                cell_renderer.SendDraw(canvas, draw_info, cell_bounds);
                // A cell without deferred drawing returns null and adds nothing to the chain.
                var cell_late_draw_func = cell_renderer.GetDeferredDrawFunc();
                if (cell_late_draw_func != null)
                    _deferred_draw_func += cell_late_draw_func;
            }
        }
    }
}
