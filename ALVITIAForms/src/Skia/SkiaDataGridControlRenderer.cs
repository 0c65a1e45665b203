/*
 * Draws a data grid from the element's column and row models. A header, a filter row, a footer
 * pinned to the bottom and the rows between them are all drawn inside one clip on the view bounds,
 * followed by the vertical and horizontal scroll bars and an outline. The horizontal scroller
 * shifts the whole content rectangle, which is as wide as the columns, while the vertical scroller
 * is passed to the row visibility check and to each row renderer. Header, filter, row and ordinary
 * child renderers are merged into one lazy sequence that hit testing, focus lookup, debugging and
 * descendant walks enumerate. Mouse drag, wheel and hover input goes to the two scrollers.
 */
using System;
using System.Collections.Generic;
using ALVITIA.Forms;
using ALVITIA.Skia;
using ALVITIA.Skia.Text;
using Xamarin.Forms;

namespace ALVITIA.Skia
{
    /// <summary>
    /// Data grid renderer.
    /// </summary>
    public class SkiaDataGridControlRenderer : SkiaVisualElementRenderer<DataGridControl>
    {
        /// <summary>
        /// Vertical scroller for the rows area. Its bounds are refreshed on each draw after the
        /// rows are painted, and its scrollbar area decides hit tests for purposes other than drag,
        /// hover and wheel.
        /// </summary>
        private readonly SkiaScrollVertical _scroll_vertical;
        private readonly SkiaScrollHorizontal _scroll_horizontal;

        /// <summary>
        /// Only renderers for currently visible cells are exposed. Because the sequence comes from
        /// an iterator, it is recomputed on each enumeration.
        /// </summary>
        public override IEnumerable<SkiaBaseRenderer> _child_renderers_for_hittest => _getVisibleCellRenderers();
        public override IEnumerable<SkiaBaseRenderer> _child_renderers_for_findfocused => _getVisibleCellRenderers();
        public override IEnumerable<SkiaBaseRenderer> _child_renderers_for_debug => _getVisibleCellRenderers();
        public override IEnumerable<SkiaBaseRenderer> _child_renderers_for_descendence => _getVisibleCellRenderers();

        /// <summary>
        /// Constructor.
        /// </summary>
        public SkiaDataGridControlRenderer(SkiaPlatform platform, DataGridControl element)
            : base(platform, element)
        {
            _scroll_vertical = new SkiaScrollVertical(this, true, false, true);
            _scroll_horizontal = new SkiaScrollHorizontal(this, true);

            // Gives the element a way to request a Skia repaint of this renderer.
            this.Element.CommandSkiaInvalidate = new Command(() => SendScheduleSkiaInvalidation());
        }

        private IEnumerable<SkiaBaseRenderer> _getVisibleCellRenderers()
        {
            // The order is headers, then filters, then visible rows, then the ordinary child
            // renderers.
            foreach (var r in Element.Columns.GetVisibleHeaderRenderers(_platform))
                yield return r;
            foreach (var r in Element.Columns.GetVisibleFilterRenderers(_platform))
                yield return r;
            foreach (var r in Element.Rows.GetVisibleRenderers(_platform))
                yield return r;
            foreach (var r in this._child_renderers)
                yield return r;
        }

        /// <summary>
        /// Empty because all grid painting happens in _drawChildren.
        /// </summary>
        protected override void _draw(ICanvas canvas, DrawInfo draw_info, DrawRect bounds)
        {
        }

        /// <summary>
        /// Draw entire control.
        /// </summary>
        protected override void _drawChildren(ICanvas canvas, DrawInfo draw_info, DrawRect view_bounds)
        {
            // The content width is the widest extent of the columns, whatever the view width is.
            var contentrenderwidth = Element.Columns.GetWidthMax();

            var contentrenderbounds = view_bounds;

            // The order matters. The scroller first learns the viewport and content width, then
            // the scrollbar margin is taken off the rectangle and the scroll offset shifts it.
            // Only then is Right reset from the shifted Left, so the rectangle keeps the full
            // column width; with columns 900 wide it is 900 wide wherever the scroll puts it.
            _scroll_horizontal.SetBounds(contentrenderbounds, contentrenderwidth);
            _scroll_horizontal.ApplyScrollbarMargin(ref contentrenderbounds);
            _scroll_horizontal.ApplyScrollOffset(ref contentrenderbounds);
            contentrenderbounds.Right = contentrenderbounds.Left + contentrenderwidth;

            // Clip to view bounds
            canvas.Save();
            // Header, filter, footer, rows and scroll bars all share this clip. Restore removes it
            // before the outline is drawn.
            canvas.ClipRect(view_bounds);

            // Draw header & footer
            _drawHeader(canvas, draw_info, contentrenderbounds, out var headerbounds);
            // Header, filter and footer all take the same scrolled content rectangle. The filter
            // sits directly below the header and the footer is anchored to the rectangle's bottom
            // edge.
            _drawFilter(canvas, draw_info, contentrenderbounds, out var filterbounds);
            _drawFooter(canvas, draw_info, contentrenderbounds, out var footerbounds);

            // Draw rows
            var rowsbounds = new DrawRect(contentrenderbounds.Left, filterbounds.Bottom, contentrenderbounds.Right, footerbounds.Top);
            // Rows fill the space from the filter's bottom to the footer's top, and their right
            // edge is cut to the view. A content rectangle ending at 950 in a view ending at 600
            // draws rows up to 600, and the vertical scrollbar margin is then taken off.
            var draw_row_bounds = rowsbounds;
            if (draw_row_bounds.Right >= view_bounds.Right)
                draw_row_bounds.Right = Math.Min(draw_row_bounds.Right, view_bounds.Right);
            _scroll_vertical.ApplyScrollbarMargin(ref draw_row_bounds);
            // When SkiaPlatform.IS_DEBUG is set, the rows area is filled and outlined so its
            // computed bounds can be seen.
            if (SkiaPlatform.IS_DEBUG)
            {
                canvas.DrawRectFill(draw_row_bounds, Color.LightSeaGreen);
                canvas.DrawRectStroke(draw_row_bounds, Color.Red, 1);
            }
            _drawRows(canvas, draw_info, draw_row_bounds);

            // Draw vertrical scroll bar
            var content_size = Element.GetContentSize().ToDrawSize();
            var allrowsbounds = view_bounds;
            allrowsbounds.Intersect(rowsbounds);
            _scroll_vertical.SetBounds(allrowsbounds, content_size);
            _scroll_vertical.DrawScrollBar(canvas, allrowsbounds);

            // Draw horizontal scroll bar
            _scroll_horizontal.DrawScrollBar(canvas);

            canvas.Restore();

            // Draw outline
            var outline_bounds = view_bounds;
            // The outline is drawn outside the clip and hugs the columns when they are narrower
            // than the view. A 500 wide view over 320 wide columns gets a 320 wide outline.
            if (outline_bounds.Width > contentrenderwidth)
                outline_bounds.Right = outline_bounds.Left + contentrenderwidth;
            canvas.DrawRectStroke(outline_bounds, HardcodedStyles.ColorDataGridOuterBorder, 1);

            // Base child drawing runs last, after the grid and its outline.
            base._drawChildren(canvas, draw_info, view_bounds);
        }

        /// <summary>
        /// Draw header with column names.
        /// </summary>
        protected void _drawHeader(ICanvas canvas, DrawInfo draw_info, DrawRect view_bounds, out DrawRect result_header_bounds)
        {
            // The header starts at the scrolled content origin and is cut to the content
            // rectangle, so the part scrolled out of it is clipped away.
            var headersize = Element.GetHeaderSize().ToDrawSize();
            var headerbounds = new DrawRect(0, 0, headersize.Width, headersize.Height);
            headerbounds.Offset(view_bounds.Location);
            headerbounds.Intersect(view_bounds);
            canvas.Save();
            canvas.ClipRect(headerbounds);

            // Deferred draw functions from every caption are chained and run once after all
            // captions are drawn. What they paint therefore lies over every caption rather than
            // under later ones, and all of it stays inside the header clip.
            Action deferreddrawycaption = null;
            foreach (var bd in Element.Columns.GetVisibleHeaderRenderers(_platform))
            {
                var caption_x = 0f;
                // Each caption is a full-width strip one row height tall, placed by its caption
                // row index and then cut to the header. Index 0 sits at the header top and index 2
                // sits two row heights below it.
                var caption_y = (bd.Element.CaptionRowIndex) * DataGridControl.ROW_HEIGHT;
                var caption_width = headersize.Width;
                var caption_height = DataGridControl.ROW_HEIGHT;
                var caption_bounds = new DrawRect(caption_x, caption_y, caption_x + caption_width, caption_y + caption_height);
                caption_bounds.Offset(headerbounds.Location);
                caption_bounds.Intersect(headerbounds);
                bd.SendDraw(canvas, draw_info, caption_bounds);
                var deferreddraw = bd.GetDeferredDrawFunc();
                if (deferreddraw != null)
                    deferreddrawycaption += deferreddraw;
            }
            if (deferreddrawycaption != null)
                deferreddrawycaption.Invoke();
            deferreddrawycaption = null;

            canvas.Restore();

            result_header_bounds = headerbounds;
        }

        /// <summary>
        /// Draw filter row.
        /// </summary>
        protected void _drawFilter(ICanvas canvas, DrawInfo draw_info, DrawRect view_bounds, out DrawRect result_filter_bounds)
        {
            var headersize = Element.GetHeaderSize().ToDrawSize();
            var filtersize = Element.GetFilterSize().ToDrawSize();

            // The filter starts one header height down and extends one unit past its own height.
            // It is then placed at the content origin and cut to the content rectangle.
            var filterbounds = new DrawRect(0, headersize.Height, filtersize.Width, headersize.Height + filtersize.Height + 1);
            filterbounds.Offset(view_bounds.Location);
            filterbounds.Intersect(view_bounds);
            canvas.Save();
            canvas.ClipRect(filterbounds);

            Action deferreddrawcaption = null;
            foreach (var bd in Element.Columns.GetVisibleFilterRenderers(_platform))
            {
                var caption_x = 0f;
                // Captions are stacked by row index as in the header, measured from the filter's
                // top.
                var caption_y = (bd.Element.CaptionRowIndex) * DataGridControl.ROW_HEIGHT;
                var caption_width = filtersize.Width;
                var caption_height = DataGridControl.ROW_HEIGHT;
                var caption_bounds = new DrawRect(caption_x, caption_y, caption_x + caption_width, caption_y + caption_height);
                caption_bounds.Offset(filterbounds.Location);
                caption_bounds.Intersect(filterbounds);
                bd.SendDraw(canvas, draw_info, caption_bounds);
                var deferreddraw = bd.GetDeferredDrawFunc();
                if (deferreddraw != null)
                    deferreddrawcaption += deferreddraw;
            }
            if (deferreddrawcaption != null)
                deferreddrawcaption.Invoke();
            deferreddrawcaption = null;

            canvas.Restore();

            result_filter_bounds = filterbounds;
        }

        protected void _drawFooter(ICanvas canvas, DrawInfo draw_info, DrawRect view_bounds, out DrawRect result_footer_bounds)
        {
            var footersize = Element.GetFooterSize().ToDrawSize();
            // The footer is moved to the content origin and then down by the content height minus
            // its own height, which pins its bottom to the content bottom. A 40 tall footer in a
            // 500 tall area starts 460 down.
            var footerbounds = new DrawRect(0, 0, footersize.Width, footersize.Height);
            footerbounds.Offset(view_bounds.Location);
            footerbounds.Offset(0f, view_bounds.Height - footersize.Height);
            footerbounds.Intersect(view_bounds);
            canvas.Save();
            canvas.ClipRect(footerbounds);

            Action deferreddrawcaption = null;
            foreach (var bd in Element.Columns.GetVisibleFooterRenderers(_platform))
            {
                var caption_x = 0f;
                var caption_y = (bd.Element.CaptionRowIndex) * DataGridControl.ROW_HEIGHT;
                var caption_width = footersize.Width;
                var caption_height = DataGridControl.ROW_HEIGHT;
                var caption_bounds = new DrawRect(caption_x, caption_y, caption_x + caption_width, caption_y + caption_height);
                caption_bounds.Offset(footerbounds.Location);
                caption_bounds.Intersect(footerbounds);
                bd.SendDraw(canvas, draw_info, caption_bounds);
                var deferreddraw = bd.GetDeferredDrawFunc();
                if (deferreddraw != null)
                    deferreddrawcaption += deferreddraw;
            }
            if (deferreddrawcaption != null)
                deferreddrawcaption.Invoke();
            deferreddrawcaption = null;

            canvas.Restore();

            result_footer_bounds = footerbounds;
        }

        /// <summary>
        /// Draw rendered row.
        /// </summary>
        protected void _drawRows(ICanvas canvas, DrawInfo draw_info, DrawRect rows_bounds)
        {
            canvas.Save();
            canvas.ClipRect(rows_bounds);

            Action deferreddrawrows = null;
            // Visibility is checked against these bounds and the vertical scroller right before
            // the visible renderers are enumerated. Each row is then given the same scroller
            // before it draws.
            Element.Rows.CheckVisibleRows(rows_bounds, _scroll_vertical);
            foreach (var r in Element.Rows.GetVisibleRenderers(_platform))
            {
                r.SetScrollVertical(_scroll_vertical);
                // Each row receives the whole rows rectangle as its draw bounds.
                r.SendDraw(canvas, draw_info, rows_bounds);
                var deferreddraw = r.GetDeferredDrawFunc();
                if (deferreddraw != null)
                    deferreddrawrows += deferreddraw;
            }
            // Deferred row drawing runs after all rows are drawn, still inside the rows clip.
            if (deferreddrawrows != null)
                deferreddrawrows.Invoke();
            deferreddrawrows = null;

            canvas.Restore();
        }

        /// <summary>
        /// Every purpose is accepted here; _checkHitTest then narrows the hit by position.
        /// </summary>
        protected override bool _canHitTest(HitTestPurposeKind purpose)
        {
            return true;
        }

        /// <summary>
        /// Drag, hover and wheel hit anywhere inside the bounds of the previous draw. Any other
        /// purpose hits only inside the vertical scrollbar area.
        /// </summary>
        protected override bool _checkHitTest(HitTestPurposeKind purpose, DrawPoint p)
        {
            switch (purpose)
            {
                case HitTestPurposeKind.BUTTON_LEFT_DRAG:
                case HitTestPurposeKind.HOVER:
                    return _bounds_previous_draw.Contains(p);
                case HitTestPurposeKind.WHEEL:
                    return _bounds_previous_draw.Contains(p);
            }
            return _scroll_vertical.ScrollbarAreaBounds.Contains(p);
        }

        protected override bool _handleMouseWheel(DrawPoint p, int delta)
        {
            // Wheel scrolling is vertical only; the horizontal scroller never receives the wheel.
            return _scroll_vertical.HandleMouseWheel(p, delta);
        }

        protected override bool _handleMouseDragStart(DrawPoint p)
        {
            // The vertical scroller gets the first chance. Short-circuit evaluation asks the
            // horizontal one only when the vertical one declines, and the move and stop handlers
            // below follow the same rule.
            return _scroll_vertical.HandleMouseDragStart(p) ||
                _scroll_horizontal.HandleMouseDragStart(p);
        }

        protected override bool _handleMouseDragMove(SkiaDragEventArgs e)
        {
            return _scroll_vertical.HandleMouseDragMove(e) ||
                _scroll_horizontal.HandleMouseDragMove(e);
        }

        protected override bool _handleMouseDragStop(SkiaDragEventArgs e)
        {
            return _scroll_vertical.HandleMouseDragStop(e) ||
                _scroll_horizontal.HandleMouseDragStop(e);
        }

        protected override bool _handleMouseDragCancel(SkiaDragEventArgs e)
        {
            // Both scrollers are cancelled unconditionally, since either one may hold the drag.
            _scroll_vertical.HandleMouseDragCancel(e);
            _scroll_horizontal.HandleMouseDragCancel(e);
            return true;
        }

        protected override void _handleHover(DrawPoint p, bool value)
        {
            _scroll_horizontal.HandleHover(p, value);
            _scroll_vertical.HandleHover(p, value);
        }
    }
}
