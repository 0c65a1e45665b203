/*
 * Builds one footer cell per rendered column for a given footer row index and exposes those cells
 * by column index and as a sequence for the base caption row.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using ALVITIA.Skia;
namespace ALVITIA.Forms
{
    public sealed class DataGridFooterRow : DataGridCaptionRow
    {
        private readonly ImmutableArray<DataGridFooterCell> _footer_cells = ImmutableArray<DataGridFooterCell>.Empty;

        public DataGridFooterRow(DataGridControl parent, IDataGridCaptionRowCollection caption_row_collection, int footer_row_index, ImmutableArray<DataGridRenderedColumn> columns) : base(parent, caption_row_collection, footer_row_index)
        {
            // The cells are created in column order, so position i in _footer_cells matches
            // position i in the columns array.
            _footer_cells = columns.Select(c => new DataGridFooterCell(_parent, this, c)).ToImmutableArray();
        }

        public ImmutableArray<DataGridFooterCell> GetFooterCells()
        {
            return _footer_cells;
        }

        public override DataGridCaptionCell GetCaptionCell(int column_index)
        {
            // An index outside 0..Length-1 yields null instead of throwing.
            if (column_index >= 0 && column_index < _footer_cells.Length)
            {
                return _footer_cells[column_index];
            }
            return null;
        }

        protected override DataGridCaptionRowRenderer _createRenderer(SkiaPlatform platform)
        {
            return new DataGridFooterRowRenderer(platform, this);
        }

        internal override IEnumerable<DataGridCaptionCell> _getCaptionCells()
        {
            return _footer_cells;
        }
    }
}
