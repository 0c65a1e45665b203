/*
 * A footer cell picks its own footer definition from its column by the footer row's index and
 * falls back to the shared None definition. It takes its alignment from that definition and can
 * produce a DataGridFooter that writes computed text into this cell.
 */
using System;
using System.Collections.Immutable;
using ALVITIA.Skia;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
    public sealed class DataGridFooterCell : DataGridCaptionCell
    {
        private readonly DataGridFooterDefinition _footer_definition;

        public DataGridFooterCell(DataGridControl parent, DataGridFooterRow footer_row,  DataGridRenderedColumn column) : base(parent, footer_row, column)
        {
            // Footer row index 1 on a column with one Footer entry is out of range, so the cell
            // gets null here and then None.
            _footer_definition = _caption_row.CaptionRowIndex < column.ColumnDefinition.Footer.Length ? column.ColumnDefinition.Footer[_caption_row.CaptionRowIndex] : null;
            if (_footer_definition == null)
            {
                _footer_definition = DataGridFooterDefinition.None;
            }
        }

        protected override DataGridCaptionCellRenderer _createRenderer(SkiaPlatform platform)
        {
            return new DataGridFooterCellRenderer(platform, this);
        }

        public override TextAlignment GetHorizontalTextAlignment()
        {
            return _footer_definition.HorizontalTextAlignment;
        }

        public DataGridFooter GetFooter()
        {
            if (_footer_definition.Type == DataGridFooterType.NONE)
            {
                return null;
            }
            // A new footer object is made on each call. Its setter closes over this cell, so
            // Calculate results land in this cell's _text.
            return new DataGridFooter(_footer_definition, value => _text = value, _column);
        }
    }
}
