namespace ALVITIA.Excel
{
    /// <summary>
    /// A cell of a row: its column number (A = 1) and its value (text, number as text, or bool).
    /// </summary>
    public sealed class Cell
    {
        public Cell(int columnNumber, object value)
        {
            ColumnNumber = columnNumber;
            Value = value;
        }

        public int ColumnNumber { get; }

        public object Value { get; }

        /// <summary>
        /// The column number of a cell reference ("C7" is 3, "AA1" is 27); 0 for none.
        /// </summary>
        public static int ColumnNumberOf(string reference)
        {
            var number = 0;
            foreach (var c in reference ?? string.Empty)
            {
                if (c < 'A' || c > 'Z')
                {
                    break;
                }
                number = number * 26 + (c - 'A' + 1);
            }
            return number;
        }
    }
}
