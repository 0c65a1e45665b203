/*
 * Base for one row of caption cells, which knows its grid, the collection holding it and its index
 * there. The index lets GetNeighboringRow step up or down by an offset through the collection,
 * which gives null out of range. The renderer is made on first request and cached. Subclasses
 * supply the cell lookup by column index and the full cell sequence, which the row renderer
 * enumerates once when it is built.
 */
namespace ALVITIA.Forms
{
    using System.Collections;
    using System.Collections.Generic;
    using ALVITIA.Skia;

    public abstract class DataGridCaptionRow : DataGridBaseView
    {
        protected readonly DataGridControl _parent;
        protected readonly IDataGridCaptionRowCollection _caption_row_collection;
        protected readonly int _caption_row_index;
        protected DataGridCaptionRowRenderer _renderer;

        public int CaptionRowIndex
        {
            get { return _caption_row_index; }
        }

        protected DataGridCaptionRow(DataGridControl parent, IDataGridCaptionRowCollection caption_row_collection, int caption_row_index)
            : base(parent.GetWindowContext())
        {
            _parent = parent;
            _caption_row_collection = caption_row_collection;
            _caption_row_index = caption_row_index;
        }

        public DataGridCaptionRow? GetNeighboringRow(int caption_row_index_diff)
        {
            // Index plus offset is passed straight to the collection: row 0 with offset -1 asks
            // for index -1 and gets null.
            return _caption_row_collection.GetRow(_caption_row_index + caption_row_index_diff);
        }

        public DataGridCaptionRowRenderer GetRenderer(SkiaPlatform platform)
        {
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

        public abstract DataGridCaptionCell GetCaptionCell(int column_index);

        protected abstract DataGridCaptionRowRenderer _createRenderer(SkiaPlatform platform);

        internal abstract IEnumerable<DataGridCaptionCell> _getCaptionCells();
    }
}
