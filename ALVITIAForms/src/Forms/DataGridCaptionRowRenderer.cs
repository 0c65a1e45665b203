/*
 * Renders a caption row by laying its cell renderers out left to right, each as wide as its
 * column. The same renderer list serves as the children for drawing, hit testing, focus search,
 * debugging and descendant walks. The list is filled once from the row's cells at construction,
 * through each cell's cached GetRenderer, so a cell keeps a single renderer. Deferred actions from
 * the cells, such as focus outlines, are merged into the row's own deferred action.
 */
namespace ALVITIA.Forms
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using ALVITIA.Skia;

    public abstract class DataGridCaptionRowRenderer : SkiaModelRenderer<DataGridCaptionRow>
    {
        private readonly List<DataGridCaptionCellRenderer> _cell_renderers = new List<DataGridCaptionCellRenderer>();

        public override IEnumerable<SkiaBaseRenderer> _child_renderers_for_draw => _cell_renderers;
        public override IEnumerable<SkiaBaseRenderer> _child_renderers_for_hittest => _cell_renderers;
        public override IEnumerable<SkiaBaseRenderer> _child_renderers_for_findfocused => _cell_renderers;
        public override IEnumerable<SkiaBaseRenderer> _child_renderers_for_debug => _cell_renderers;
        public override IEnumerable<SkiaBaseRenderer> _child_renderers_for_descendence => _cell_renderers;

        public DataGridCaptionRowRenderer(SkiaPlatform platform, DataGridCaptionRow element)
            : base(platform, element)
        {
            // The cells are enumerated once into an array before their renderers are requested.
            foreach (var cell in Element._getCaptionCells().ToArray())
            {
                _cell_renderers.Add(cell.GetRenderer(platform));
            }
        }

        protected override void _drawChildren(ICanvas canvas, DrawInfo draw_info, DrawRect caption_bounds)
        {
            var x = 0f;
            foreach (var cell_renderer in _cell_renderers)
            {
                var column_width = cell_renderer.Element.Column.Width;

                // Built in row-local coordinates, then shifted: with widths 80 and 120 and a row
                // at (10, 50) of height 25, the second cell spans x 80 to 200, offset to 90 to 210
                // and y 50 to 75; the intersection cuts off any part past the row's edges.
                var cell_bounds = new DrawRect(x, 0f, x + column_width, caption_bounds.Height);
                cell_bounds.Offset(caption_bounds.Location);
                cell_bounds.Intersect(caption_bounds);

                cell_renderer.SendDraw(canvas, draw_info, cell_bounds);

                // Collected after SendDraw, since drawing is where a cell queues its deferred
                // action such as the focus outline.
                var f = cell_renderer.GetDeferredDrawFunc();
                if (f != null)
                    _deferred_draw_func += f;

                x += column_width;
            }
        }
    }
}
