/*
 * Joins one grid row with one rendered column. The constructor asks the column definition for the
 * cell model and loads its text right away. The renderer is created on first request and then
 * cached. CellBounds is written by the row's CalculateBounds in row-area coordinates.
 */
using ALVITIA.Skia;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
    public sealed class DataGridRenderedCell
    {
        private readonly DataGridControl _parent;
        private readonly DataGridRenderedRow _row;
        private readonly DataGridRenderedColumn _column;
        private readonly DataGridBaseCell _cell_model;
        private DataGridBaseCellRenderer _cell_renderer;
        public DrawRect CellBounds;

        public DataGridControl GridControl => _parent;
        public DataGridRenderedRow Row => _row;
        public DataGridRenderedColumn Column => _column;
        public float Width => _column.Width;
        public DataGridBaseCell CellModel => _cell_model;

        public DataGridRenderedCell(DataGridControl parent, DataGridRenderedRow row, DataGridRenderedColumn column)
        {
            _parent         = parent;
            _row            = row;
            _column         = column;
            // Passing this lets the model reach back to its row, column and grid, as the popup
            // renderer does through Element.RenderedCell.
            _cell_model     = column.ColumnDefinition.MakeCellModel(parent, this, column);
            _cell_model.LoadText();
        }

        /// <summary>
        /// The platform is used only on the first call; later calls return the cached renderer
        /// whatever platform they pass.
        /// </summary>
        public DataGridBaseCellRenderer GetRenderer(SkiaPlatform platform)
        {
            if (_cell_renderer != null)
                return _cell_renderer;
            _cell_renderer = _cell_model.MakeRenderer(platform);
            return _cell_renderer;
        }
    }
}
