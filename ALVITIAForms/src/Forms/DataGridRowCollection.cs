/*
 * Keeps every row built from the data, and separately the rows left after filtering, which alone
 * are laid out, measured and drawn. SetData and Refresh both filter and then lay the filtered rows
 * out top-down. With no filters or footers this happens at once. Otherwise a background task runs
 * the filters in order and computes footers, and posts the result to the main thread, where a
 * generation counter drops results from any run started earlier than the latest one. UpdateFilters
 * only gathers filter and footer objects from the columns; a later SetData or Refresh applies
 * them. CheckVisibleRows sets the per-row flags that GetVisibleRenderers reads.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using ALVITIA.Skia;

namespace ALVITIA.Forms
{
    public sealed class DataGridRowCollection
    {
        private readonly DataGridControl _parent;
        private readonly DataGridColumnCollection _columns;
        private ImmutableArray<DataGridRenderedRow> _rows           = ImmutableArray<DataGridRenderedRow>.Empty;
        /// <summary>
        /// Subset of _rows shown after filtering, in filter output order; each row's
        /// RowIndexRendered is its position here.
        /// </summary>
        private ImmutableArray<DataGridRenderedRow> _rows_rendered  = ImmutableArray<DataGridRenderedRow>.Empty;
        private ImmutableArray<DataGridFilter> _filters             = ImmutableArray<DataGridFilter>.Empty;
        private ImmutableArray<DataGridFooter> _footers             = ImmutableArray<DataGridFooter>.Empty;
        /// <summary>
        /// Increased by every filter run; a background result is used only if no run started after
        /// it.
        /// </summary>
        private int _filter_generation;

        public DataGridRowCollection(DataGridControl parent, DataGridColumnCollection columns)
        {
            _parent     = parent;
            _columns    = columns;
        }

        public DataGridRenderedRow Get(int i)                               => _rows[i];
        public ImmutableArray<DataGridRenderedRow> GetRows()                => _rows;
        public ImmutableArray<DataGridRenderedRow> GetRowsRendered()        => _rows_rendered;

        /// <summary>
        /// Rows are laid out top-down, so the last filtered row's bottom is the content height;
        /// with no rows left the height is 1.
        /// </summary>
        public Size GetContentSize()
        {
            var width   = (double)_columns.GetWidthMax();
            var height  = _rows_rendered.LastOrDefault()?.RowBounds.Bottom ?? 1f;
            return new Size(width, height);
        }

        internal void SetData<T>(IEnumerable<T> data)
        {
            // Each row keeps its position in the given data as RowIndex. With filters, the
            // previous filtered rows stay displayed until the background result arrives.
            _rows       = data.Select((row, i) => new DataGridRenderedRow(_parent, row, i)).ToImmutableArray();
            _apply_filters(_rows, a =>
            {
                _rows_rendered = a;
                _calculate_bounds(_rows_rendered);
            });
        }

        public void CalculateBounds()
        {
            _calculate_bounds(_rows_rendered);
        }

        /// <summary>
        /// Filter and footer cells returning null are skipped; nothing is re-filtered here.
        /// </summary>
        public void UpdateFilters()
        {
            _filters    = _columns.GetFilterRows()
                .SelectMany(fr => fr.GetFilterCells())
                .Select(fc => fc.GetFilter())
                .Where(f => f != null)
                .ToImmutableArray();
            _footers    = _columns.GetFooterRows()
                .SelectMany(fr => fr.GetFooterCells())
                .Select(fc => fc.GetFooter())
                .Where(f => f != null)
                .ToImmutableArray();
        }

        /// <summary>
        /// Reloads every row, including rows that are currently filtered out.
        /// </summary>
        public void UpdateValues()
        {
            foreach (var row in _rows)
                row.UpdateValues();
        }

        public void Refresh()
        {
            _apply_filters(_rows, a =>
            {
                _rows_rendered = a;
                _calculate_bounds(_rows_rendered);
            });
            _parent.SendInvalidateSkia();
        }

        private void _calculate_bounds(ImmutableArray<DataGridRenderedRow> rows)
        {
            float width_max = _columns.GetWidthMax();
            float offset_y  = 0f;
            var rows_length = rows.Length;
            for (int i = 0; i < rows_length; i++)
            {
                var model_row = rows[i];
                model_row.CalculateBounds(i, width_max, ref offset_y);
            }
        }

        /// <summary>
        /// For example, run A gets generation 1 and starts its task, then run B gets 2; when A's
        /// result reaches the main thread, 1 differs from 2, so it is dropped. The synchronous path
        /// also increases the counter, so it makes any pending background result stale. Each filter
        /// gets the previous filter's output, and footers see only the final filtered rows.
        /// </summary>
        private void _apply_filters(ImmutableArray<DataGridRenderedRow> rows, Action<ImmutableArray<DataGridRenderedRow>> then)
        {
            var generation = ++_filter_generation;
            if (_filters.Length == 0 && _footers.Length == 0)
            {
                then(rows);
                _parent.SendInvalidateSkia();
                return;
            }

            // Requested before the task starts and again once its result is applied.
            _parent.SendInvalidateSkia();
            Task.Run(() =>
            {
                var filtered_rows = rows;
                foreach (var f in _filters)
                    filtered_rows = f.Apply(filtered_rows);
                foreach (var f in _footers)
                    f.Calculate(filtered_rows);
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (generation != _filter_generation)
                        return;
                    then(filtered_rows);
                    _parent.SendInvalidateSkia();
                });
            }).Forget();
        }

        /// <summary>
        /// Writes the value into the given column of each filtered row only, and finishes each edit
        /// as the editor would; rows filtered out are left unchanged.
        /// </summary>
        public void SetForFilteredRows(int column_index, string value)
        {
            foreach (var row in _rows_rendered)
            {
                var cell = row.Cells[column_index].CellModel;
                cell.StoreTextByEditor(value);
                cell.SendTextFinished();
            }
        }

        /// <summary>
        /// Must run before GetVisibleRenderers so the flags match the current scroll position; rows
        /// outside the filtered set keep whatever flag they had.
        /// </summary>
        public void CheckVisibleRows(DrawRect rows_bounds, SkiaScrollVertical scroll)
        {
            var scroll_offset = scroll.GetScrollOffset();
            var data = _rows_rendered;
            var length = data.Length;
            for (int i = 0; i < length; i++)
            {
                var row = data[i];
                var visible = row.CheckVisible(rows_bounds, scroll_offset);
                row.RowIsRendered = visible;
            }
        }

        /// <summary>
        /// Evaluated lazily; a row's renderer is created the first time the row is visible here and
        /// reused after that.
        /// </summary>
        public IEnumerable<DataGridRenderedRowRenderer> GetVisibleRenderers(SkiaPlatform platform)
        {
            var data = _rows_rendered;
            var data_count = data.Length;
            for (int i = 0; i < data_count; i++)
            {
                var row = data[i];
                if (row.RowIsRendered)
                    yield return row.GetRenderer(platform);
            }
        }
    }
}
