/*
 * A header cell takes its caption text from its column's Header array by header row index. It
 * always centres the text and offers a tooltip only when the column defines header tooltip text.
 */
using ALVITIA.Skia;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
    public sealed class DataGridHeaderCell : DataGridCaptionCell
    {
        private readonly DataGridHeaderRow _header_row;

        public DataGridHeaderCell(DataGridControl parent, DataGridHeaderRow header_row,  DataGridRenderedColumn column) : base(parent, header_row, column)
        {
            _header_row = header_row;

            // A missing entry or a null entry both become an empty string, so GetText never gives
            // null for a header cell.
            _text = _caption_row.CaptionRowIndex < column.ColumnDefinition.Header.Length ? column.ColumnDefinition.Header[_caption_row.CaptionRowIndex] : null;
            if (_text == null)
            {
                _text = string.Empty;
            }
        }

        protected override DataGridCaptionCellRenderer _createRenderer(SkiaPlatform platform)
        {
            return new DataGridHeaderCellRenderer(platform, this);
        }

        public override TextAlignment GetHorizontalTextAlignment()
        {
            return TextAlignment.Center;
        }

        /// <summary>
        /// An empty or null tooltip text means no tooltip.
        /// </summary>
        public override bool CanHaveTooltip()
        {
            return !string.IsNullOrEmpty(Column.ColumnDefinition.HeaderTooltipText);
        }

        public override string GetTooltipText()
        {
            return Column.ColumnDefinition.HeaderTooltipText;
        }
    }
}
