using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ALVITIA.Excel
{
    /// <summary>
    /// One worksheet of a workbook; Read loads its rows.
    /// </summary>
    public sealed class Worksheet
    {
        private readonly FastExcel _workbook;
        private readonly string _entry_name;

        internal Worksheet(FastExcel workbook, string name, string entry_name)
        {
            _workbook = workbook;
            _entry_name = entry_name;
            Name = name;
        }

        public string Name { get; }

        /// <summary>
        /// Empty until Read is called.
        /// </summary>
        public IEnumerable<Row> Rows { get; private set; } = Enumerable.Empty<Row>();

        /// <summary>
        /// Loads the rows, leaving out the first existingHeadingRows rows.
        /// </summary>
        public void Read(int existingHeadingRows = 0)
        {
            var sheet = _workbook.Load(_entry_name) ?? throw new ExcelException("Worksheet not found: " + Name);
            Rows = sheet.Root.Descendants(FastExcel.Main + "row")
                .Select(r => new Row((int?)r.Attribute("r") ?? 0, r.Elements(FastExcel.Main + "c").Select(_cell).Where(c => c != null).ToArray()))
                .Skip(existingHeadingRows)
                .ToArray();
        }

        private Cell _cell(XElement c)
        {
            var column = Cell.ColumnNumberOf((string)c.Attribute("r"));
            var type = (string)c.Attribute("t");
            var value = (string)c.Element(FastExcel.Main + "v");
            switch (type)
            {
                case "s":
                    return int.TryParse(value, out var index) && index >= 0 && index < _workbook.SharedStrings.Length
                        ? new Cell(column, _workbook.SharedStrings[index])
                        : null;
                case "inlineStr":
                    return new Cell(column, string.Concat(c.Descendants(FastExcel.Main + "t").Select(t => t.Value)));
                case "b":
                    return new Cell(column, value == "1");
                default:
                    return value == null ? null : new Cell(column, value);
            }
        }
    }
}
