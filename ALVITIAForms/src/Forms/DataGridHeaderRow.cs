/*
 * Builds one header cell per rendered column for a given header row index and gives the caption
 * row base class access to them by column index or as a sequence.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using ALVITIA.Skia;
using Xamarin.Forms;
namespace ALVITIA.Forms
{
    public sealed class DataGridHeaderRow : DataGridCaptionRow
    {
        private readonly ImmutableArray<DataGridHeaderCell> _header_cells = ImmutableArray<DataGridHeaderCell>.Empty;

        public DataGridHeaderRow(DataGridControl parent, IDataGridCaptionRowCollection caption_row_collection, int header_row_index, ImmutableArray<DataGridRenderedColumn> columns) : base(parent, caption_row_collection, header_row_index)
        {
            // Created in column order, so a column's index in the columns array is also its index
            // here.
            _header_cells = columns.Select(column => new DataGridHeaderCell(_parent, this, column)).ToImmutableArray();
        }

        public override DataGridCaptionCell GetCaptionCell(int column_index)
        {
            // Out-of-range indexes, negative or too large, return null.
            if (column_index >= 0 && column_index < _header_cells.Length)
            {
                return _header_cells[column_index];
            }
            return null;
        }

        protected override DataGridCaptionRowRenderer _createRenderer(SkiaPlatform platform)
        {
            return new DataGridHeaderRowRenderer(platform, this);
        }

        internal override IEnumerable<DataGridCaptionCell> _getCaptionCells()
        {
            return _header_cells;
        }
    }
}
