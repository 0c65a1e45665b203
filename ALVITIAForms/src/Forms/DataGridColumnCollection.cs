/*
 * Keeps the grid's columns and rebuilds its header, filter and footer caption rows whenever a
 * column is added. Columns sit in an immutable array, each wrapped with its position as its column
 * index. After every Add, _update creates new row objects for each row index below 20 that at
 * least one column defines in its Header, Filter or Footer, replacing the previous rows, so
 * renderers cached on the old rows are no longer reached through this collection. Sizes come from
 * the sum of column widths and from row counts times the grid's row height.
 */
namespace ALVITIA.Forms
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using System.Linq;
    using Xamarin.Forms;
    using ALVITIA.Skia;

    public sealed class DataGridColumnCollection
    {
        private readonly DataGridControl _parent;
        /// <summary>
        /// Increased together with each addition to _columns, so it matches the array length.
        /// </summary>
        private int _count;
        private ImmutableArray<DataGridRenderedColumn> _columns = ImmutableArray<DataGridRenderedColumn>.Empty;
        private readonly DataGridCaptionRowCollection<DataGridHeaderRow> _header_rows = new DataGridCaptionRowCollection<DataGridHeaderRow>();
        private readonly DataGridCaptionRowCollection<DataGridFilterRow> _filter_rows = new DataGridCaptionRowCollection<DataGridFilterRow>();
        private readonly DataGridCaptionRowCollection<DataGridFooterRow> _footer_rows = new DataGridCaptionRowCollection<DataGridFooterRow>();

        public DataGridColumnCollection(DataGridControl parent)
        {
            _parent = parent;
        }

        public int Count
        {
            get { return _count; }
        }

        public ImmutableArray<DataGridHeaderRow> GetHeaderRows()
        {
            return _header_rows.GetRows();
        }

        public ImmutableArray<DataGridFilterRow> GetFilterRows()
        {
            return _filter_rows.GetRows();
        }

        public ImmutableArray<DataGridFooterRow> GetFooterRows()
        {
            return _footer_rows.GetRows();
        }

        public float GetWidthMax()
        {
            // Sum of all column widths: widths 80, 120 and 50 give 250; no columns give 0.
            var width = 0f;
            foreach (var column in _columns)
            {
                width += column.Width;
            }
            return width;
        }

        public Size GetHeaderSize()
        {
            // Height is rows times ROW_HEIGHT, for example 2 header rows at 25 give 50.
            return new Size(GetWidthMax(), _header_rows.Length * DataGridControl.ROW_HEIGHT);
        }

        public Size GetFilterSize()
        {
            return new Size(GetWidthMax(), _filter_rows.Length * DataGridControl.ROW_HEIGHT);
        }

        public Size GetFooterSize()
        {
            return new Size(GetWidthMax(), _footer_rows.Length * DataGridControl.ROW_HEIGHT);
        }

        public void Add(DataGridBaseColumn column_definition)
        {
            // The length before adding becomes the new column's index, so the first column gets 0
            // and each index matches the column's position in the array used by Get.
            _columns = _columns.Add(new DataGridRenderedColumn(_parent, column_definition, _columns.Length));
            _count++;

            _update();
        }

        /// <summary>
        /// Throws for an index outside the array rather than returning null.
        /// </summary>
        public DataGridRenderedColumn Get(int i)
        {
            return _columns[i];
        }

        private void _update()
        {
            // Row i exists when some column has more than i entries, so rows run without gaps from
            // 0 to the longest length minus one, capped at 20: header lengths 1 and 3 give rows 0,
            // 1 and 2; with no columns there are none. Each row receives the current column array.
            _header_rows.SetRows(Enumerable.Range(0, 20).Where(i => _columns.Any(c => i < c.ColumnDefinition.Header.Length)).Select(i => new DataGridHeaderRow(_parent, _header_rows, i, _columns)));
            _filter_rows.SetRows(Enumerable.Range(0, 20).Where(i => _columns.Any(c => i < c.ColumnDefinition.Filter.Length)).Select(i => new DataGridFilterRow(_parent, _filter_rows, i, _columns)));
            _footer_rows.SetRows(Enumerable.Range(0, 20).Where(i => _columns.Any(c => i < c.ColumnDefinition.Footer.Length)).Select(i => new DataGridFooterRow(_parent, _footer_rows, i, _columns)));
        }

        /// <summary>
        /// Lazy: a row's renderer is created or fetched only as the sequence is enumerated, in row
        /// order.
        /// </summary>
        public IEnumerable<DataGridCaptionRowRenderer> GetVisibleHeaderRenderers(SkiaPlatform platform)
        {
            foreach (var item in _header_rows.GetRows())
            {
                yield return item.GetRenderer(platform);
            }
        }

        public IEnumerable<DataGridCaptionRowRenderer> GetVisibleFilterRenderers(SkiaPlatform platform)
        {
            foreach (var item in _filter_rows.GetRows())
            {
                yield return item.GetRenderer(platform);
            }
        }

        public IEnumerable<DataGridCaptionRowRenderer> GetVisibleFooterRenderers(SkiaPlatform platform)
        {
            foreach (var item in _footer_rows.GetRows())
            {
                yield return item.GetRenderer(platform);
            }
        }
    }
}
