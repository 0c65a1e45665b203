using System;

namespace ALVITIA.Excel
{
    /// <summary>
    /// An Excel file that cannot be read as expected (no header row, a required column missing).
    /// </summary>
    public class ExcelException : Exception
    {
        public ExcelException(string message)
            : base(message)
        {
        }
    }
}
