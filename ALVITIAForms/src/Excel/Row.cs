using System.Collections.Generic;

namespace ALVITIA.Excel
{
    /// <summary>
    /// A row of a worksheet: its number (from 1) and its cells that hold a value.
    /// </summary>
    public sealed class Row
    {
        public Row(int rowNumber, IEnumerable<Cell> cells)
        {
            RowNumber = rowNumber;
            Cells = cells;
        }

        public int RowNumber { get; }

        public IEnumerable<Cell> Cells { get; }
    }
}
