/*
 * Computes one footer value for a grid column from the rows passed in and hands the finished text
 * back through a callback. Each DataGridFooter is built by a footer cell, and its text setter
 * writes into that cell's text. Calculate reads every row's cell at this column's index through
 * GetTextForFooter and aggregates it by the definition's Type. It formats the result with the
 * definition's Format string and pushes it to the setter, so the footer only updates when a caller
 * invokes Calculate with the current rows.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
    public sealed class DataGridFooter
    {
        private readonly DataGridFooterDefinition _footer_definition;
        private readonly Action<string> _text_setter;
        private readonly DataGridRenderedColumn _column;

        public DataGridFooter(DataGridFooterDefinition footer_definition, Action<string> text_setter, DataGridRenderedColumn column)
        {
            _footer_definition = footer_definition;
            _text_setter = text_setter;
            _column = column;
        }

        public void Calculate(ImmutableArray<DataGridRenderedRow> rows)
        {
            // Read once so every lambda below indexes the same column of each row's Cells.
            int column_index = _column.ColumnIndex;
            string s = string.Empty;
            // A type with no case here, such as NONE, leaves s empty, so the setter receives an
            // empty string.
            switch (_footer_definition.Type)
            {
                case DataGridFooterType.COUNT:
                {
                    int value = rows.Length;
                    s = string.Format(_footer_definition.Format, value);
                    break;
                }
                case DataGridFooterType.COUNT_DISTINCT:
                {
                    // Empty texts are dropped before counting. For footer texts "1", "", "1", "0"
                    // the distinct non-empty set is {"1","0"}, so the value is 2.
                    double value = rows.Length == 0 ? 0 : rows.Select(row => row.Cells[column_index].CellModel.GetTextForFooter() ?? string.Empty).Where(s => !string.IsNullOrEmpty(s)).Distinct().Count();
                    s = string.Format(_footer_definition.Format, value);
                    break;
                }
                case DataGridFooterType.COUNT_TRUE_FALSE:
                {
                    // Only the exact text "1" counts as true, and every other row counts as false.
                    // For "1", "", "1", "0" this gives 2 and 2, passed as {0} and {1} to the
                    // format.
                    int count_true = rows.Length == 0 ? 0 : rows.Count(row => (row.Cells[column_index].CellModel.GetTextForFooter() ?? string.Empty) == "1");
                    int count_false = rows.Length - count_true;
                    s = string.Format(_footer_definition.Format, count_true, count_false);
                    break;
                }
                case DataGridFooterType.MAX:
                {
                    // The zero guard matters here and for MIN and AVERAGE, because LINQ Max, Min
                    // and Average throw on an empty sequence.
                    double value = rows.Length == 0 ? 0 : rows.Max(row => (row.Cells[column_index].CellModel.GetTextForFooter() ?? string.Empty).ToDouble());
                    s = string.Format(_footer_definition.Format, value);
                    break;
                }
                case DataGridFooterType.MIN:
                {
                    double value = rows.Length == 0 ? 0 : rows.Min(row => (row.Cells[column_index].CellModel.GetTextForFooter() ?? string.Empty).ToDouble());
                    s = string.Format(_footer_definition.Format, value);
                    break;
                }
                case DataGridFooterType.SUM:
                {
                    double value = rows.Length == 0 ? 0 : rows.Sum(row => (row.Cells[column_index].CellModel.GetTextForFooter() ?? string.Empty).ToDouble());
                    s = string.Format(_footer_definition.Format, value);
                    break;
                }
                case DataGridFooterType.AVERAGE:
                {
                    double value = rows.Length == 0 ? 0 : rows.Average(row => (row.Cells[column_index].CellModel.GetTextForFooter() ?? string.Empty).ToDouble());
                    s = string.Format(_footer_definition.Format, value);
                    break;
                }
            }
            // Called on every path, so a recalculation always replaces the previous footer text.
            _text_setter(s);
        }
    }
}
