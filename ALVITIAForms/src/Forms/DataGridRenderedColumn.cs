/*
 * Wraps a column definition with its position in the grid. Width prefers a positive OverrideWidth
 * over the definition's own width. SetWidth clamps to 20..1000, stores the result as the override
 * and invalidates the grid only when it changed, returning whether it did.
 */
using System.Collections.Immutable;

namespace ALVITIA.Forms
{
    public sealed class DataGridRenderedColumn
    {
        private readonly DataGridControl _parent;
        private readonly DataGridBaseColumn _column_definition;
        private readonly int _column_index;
        
        /// <summary>
        /// An OverrideWidth of 0 or less means no override, so the definition's Width is used.
        /// </summary>
        public int Width => _column_definition.OverrideWidth > 0 ? _column_definition.OverrideWidth : _column_definition.Width;
        public DataGridBaseColumn ColumnDefinition => _column_definition;
        public int ColumnIndex => _column_index;

        public DataGridRenderedColumn(DataGridControl parent, DataGridBaseColumn column_definition, int column_index)
        {
            _parent             = parent;
            _column_definition  = column_definition;
            _column_index       = column_index;
        }

        /// <summary>
        /// Creates a new cell on each call with no caching; rows call this once per column in their
        /// constructor.
        /// </summary>
        public DataGridRenderedCell MakeCellModel(DataGridRenderedRow row)     => new DataGridRenderedCell(_parent, row, this);
        public bool SetWidth(int value)
        {
            // For example, SetWidth(5) stores 20 and SetWidth(5000) stores 1000; calling
            // SetWidth(5) again while the override is already 20 returns false and does not
            // redraw.
            value = value.Clamp(20, 1000);
            if (_column_definition.OverrideWidth != value)
            {
                _column_definition.OverrideWidth = value;
                _parent.SendInvalidateSkia();
                return true;
            }
            return false;
        }
    }
}
