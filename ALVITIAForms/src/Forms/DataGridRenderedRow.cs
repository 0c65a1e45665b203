/*
 * Holds one data item as the row context, plus one rendered cell per grid column, created in
 * column order at construction. CalculateBounds places the row at a running vertical offset and
 * lays its cells out left to right by width. CheckVisible moves those bounds by the row area's
 * location and the scroll offset before testing overlap. When the context implements
 * IDataGridAwareObject, cell texts are reloaded only when its change counter moves. The row
 * renderer is created on first request and cached.
 */
using Xamarin.Forms;
using ALVITIA.Skia;

namespace ALVITIA.Forms
{
    public sealed class DataGridRenderedRow : DataGridBaseView
    {
        private readonly DataGridControl _parent;
        private readonly object _row_context;
        /// <summary>
        /// Index of the item in the data passed to SetData; _row_index_rendered is its position
        /// among the rows left after filtering.
        /// </summary>
        private readonly int _row_index;
        private readonly DataGridRenderedCell[] _cells;
        private int _row_index_rendered;
        private DataGridRenderedRowRenderer _renderer;
        /// <summary>
        /// Last change counter seen from an aware context; it starts at 0, so a context whose
        /// counter is still 0 causes no reload, and its cells have already loaded their text in
        /// their own constructors.
        /// </summary>
        private long _property_changed_count;
        public DrawRect RowBounds;
        public bool RowIsRendered;

        public object RowContext => _row_context;
        public DataGridRenderedCell[] Cells => _cells;
        public int RowIndex => _row_index;
        public int RowIndexRendered => _row_index_rendered;

        public DataGridRenderedRow(DataGridControl parent, object row_context, int row_index) : base(parent.GetWindowContext())
        {
            _parent         = parent;
            _row_context    = row_context;
            _row_index      = row_index;
            var max_col     = parent.Columns.Count;
            _cells          = new DataGridRenderedCell[max_col];
            for (int i = 0; i < max_col; i++)
            {
                var column  = parent.Columns.Get(i);
                _cells[i]   = column.MakeCellModel(this);
            }
        }

        /// <summary>
        /// Bounds use left, top, right, bottom. With offset_y 40 and cells 100 and 80 wide, the row
        /// spans y 40..40+ROW_HEIGHT across the full width_max, the cells cover x 0..100 and
        /// 100..180, and offset_y comes back as 40+ROW_HEIGHT for the next row.
        /// </summary>
        public void CalculateBounds(int row_index_rendered, float width_max, ref float offset_y)
        {
            _row_index_rendered = row_index_rendered;
            // calc rows
            int row_height = DataGridControl.ROW_HEIGHT;

            int cells_length        = _cells.Length;
            float bounds_y_offset1  = offset_y;
            float bounds_y_offset2  = offset_y + row_height;
            RowBounds               = new DrawRect(0f, bounds_y_offset1, width_max, bounds_y_offset2);

            // calc cells inside the row
            float bounds_x_offset = 0f;
            for (int i = 0; i < cells_length; i++)
            {
                var cell            = _cells[i];
                float width         = cell.Width;
                cell.CellBounds     = new DrawRect(bounds_x_offset, bounds_y_offset1, bounds_x_offset + width, bounds_y_offset2);
                bounds_x_offset     += width;
            }
            // update offset for next row
            offset_y += row_height;
        }

        /// <summary>
        /// RowBounds is a copy, so offsetting p1 leaves the stored bounds in row-area coordinates.
        /// </summary>
        public bool CheckVisible(DrawRect rows_bounds, DrawPoint scroll_offset)
        {
            var p1 = RowBounds;
            p1.Offset(rows_bounds.Location);
            p1.Offset(scroll_offset);
            return p1.IntersectsWith(rows_bounds);
        }

        internal void UpdateValues()
        {
            foreach (var cell in Cells)
                cell.CellModel.LoadText();
        }

        /// <summary>
        /// Run by the row renderer at the start of each draw, so an aware context that changed is
        /// shown with fresh values without a full grid refresh.
        /// </summary>
        internal void EnsureContextIsCurrent()
        {
            if (_row_context is IDataGridAwareObject aware_object)
            {
                var changed_count = aware_object.PropertyChangedCount;
                if (_property_changed_count != changed_count)
                {
                    _property_changed_count = changed_count;
                    UpdateValues();
                }
            }
        }

        /// <summary>
        /// Only contexts implementing IDataGridAwareObject can be marked; for others this does
        /// nothing.
        /// </summary>
        internal void SetContextAsChanged()
        {
            if (_row_context is IDataGridAwareObject aware_object)
            {
                aware_object.SetChanged();
            }
        }

        public DataGridRenderedRowRenderer GetRenderer(SkiaPlatform platform)
        {
            if (_renderer != null)
                return _renderer;
            _renderer = new DataGridRenderedRowRenderer(platform, this);
            return _renderer;
        }
    }
}
