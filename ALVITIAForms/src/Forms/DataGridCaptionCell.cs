/*
 * Base for one cell of a caption row, holding its grid, its row and its column, plus the text it
 * shows. Text is written through _setTextByEditor, which turns null into an empty string, and is
 * read back by both GetText and _getTextByEditor. The renderer is made by the subclass factory on
 * the first GetRenderer call and cached afterwards. Neighbor lookups go through the caption row:
 * left and right by column index within the same row, top and bottom by moving to the adjacent
 * caption row and taking the same column.
 */
namespace ALVITIA.Forms
{
    using ALVITIA.Skia;
    using Xamarin.Forms;

    public abstract class DataGridCaptionCell : DataGridBaseView
    {
        protected readonly DataGridControl _parent;
        protected readonly DataGridCaptionRow _caption_row;
        protected readonly DataGridRenderedColumn _column;
        protected DataGridCaptionCellRenderer _renderer;

        public DataGridControl GridControl
        {
            get { return _parent; }
        }

        public DataGridRenderedColumn Column
        {
            get { return _column; }
        }

        protected string _text = string.Empty;

        public DataGridCaptionCell(DataGridControl parent, DataGridCaptionRow caption_row, DataGridRenderedColumn column)
            : base(parent.GetWindowContext())
        {
            _parent = parent;
            _caption_row = caption_row;
            _column = column;
        }

        public DataGridCaptionCellRenderer GetRenderer(SkiaPlatform platform)
        {
            // After the first call the cached renderer is returned and the platform argument is
            // ignored, so the renderer stays tied to the platform of first use.
            if (_renderer != null)
            {
                return _renderer;
            }
            else
            {
                _renderer = _createRenderer(platform);
                return _renderer;
            }
        }

        protected abstract DataGridCaptionCellRenderer _createRenderer(SkiaPlatform platform);

        public virtual TextAlignment GetHorizontalTextAlignment()
        {
            return TextAlignment.Center;
        }


        protected virtual void _setTextByEditor(string value)
        {
            // Null becomes an empty string, so text read back through GetText is empty rather than
            // null.
            value = value ?? string.Empty;
            _text = value;
        }

        protected string _getTextByEditor()
        {
            return _text;
        }

        public string GetText()
        {
            return _text;
        }

        public DataGridCaptionCell GetNeighborLeft()
        {
            // For the first column this asks the row for index -1; the row's GetCaptionCell
            // decides what is returned.
            return _caption_row.GetCaptionCell(_column.ColumnIndex - 1);
        }

        public DataGridCaptionCell GetNeighborRight()
        {
            return _caption_row.GetCaptionCell(_column.ColumnIndex + 1);
        }

        public DataGridCaptionCell? GetNeighborTop()
        {
            // Null when no caption row lies above; for row 0 the collection returns null for index
            // -1.
            return _caption_row.GetNeighboringRow(-1)?.GetCaptionCell(_column.ColumnIndex);
        }

        public DataGridCaptionCell? GetNeighborBottom()
        {
            return _caption_row.GetNeighboringRow(1)?.GetCaptionCell(_column.ColumnIndex);
        }
    }
}
