/*
 * Holds caption rows of one kind in an immutable array that SetRows replaces as a whole, so an
 * array returned by GetRows stays unchanged after later updates. GetRow checks bounds and returns
 * null outside 0 to Length - 1 instead of throwing. The explicit interface members expose the same
 * rows typed as the base row class, which is what neighbor lookups use.
 */
namespace ALVITIA.Forms
{
    using System.Collections.Generic;
    using System.Collections.Immutable;

    public sealed class DataGridCaptionRowCollection<TCaptionRow> : IDataGridCaptionRowCollection
        where TCaptionRow : DataGridCaptionRow
    {
        private ImmutableArray<TCaptionRow> _rows = ImmutableArray<TCaptionRow>.Empty;

        public DataGridCaptionRowCollection()
        {
        }

        public int Length
        {
            get
            {
                return _rows.Length;
            }
        }

        public ImmutableArray<TCaptionRow> GetRows()
        {
            return _rows;
        }

        public void SetRows(IEnumerable<TCaptionRow> rows)
        {
            // Materializes the sequence now, so a lazy query passed in is evaluated exactly once,
            // here.
            _rows = rows.ToImmutableArray();
        }

        public TCaptionRow? GetRow(int row_index)
        {
            if (row_index >= 0 && row_index < _rows.Length)
            {
                return _rows[row_index];
            }
            else
            {
                return default(TCaptionRow?);
            }
        }

        int IDataGridCaptionRowCollection.Length => this.Length;

        DataGridCaptionRow? IDataGridCaptionRowCollection.GetRow(int row_index)
        {
            return GetRow(row_index);
        }
    }
}
