/*
 * Base for grid row models: it wraps a row and a window context and forwards change counting,
 * SetChanged and ToString to the row, so the grid tracks the wrapped row's own changes.
 */
using ALVITIA.Forms;
using ALVITIA.Models;
using System;
using System.Collections.Immutable;

namespace ALVITIA.Models
{
    public class GridModelBase<TRow> : IDataGridAwareObject
        where TRow : IDataGridAwareObject
    {
        protected IWindowContext _window_context;
        protected TRow _row;

        public GridModelBase(IWindowContext window_context, TRow row)
        {
            _window_context = window_context;
            _row = row;
        }

        public TRow ViewModelContext => _row;
        public long PropertyChangedCount => _row.PropertyChangedCount;
        public void SetChanged() => _row.SetChanged();

        /// <summary>
        /// Reduces the strings p yields to one value. All items agreeing gives that value, with
        /// null read as empty, and the first mismatch returns result_multiple. An empty array gives
        /// null. For example, "a","a" gives "a" and "a","b" gives result_multiple.
        /// </summary>
        protected string _multiple<T>(ImmutableArray<T> objs, string result_multiple, Func<T, string> p)
        {
            int c = objs.Length;
            string result = null;
            for (int i = 0; i < c; i++)
            {
                T item = objs[i];
                string r = p(item) ?? string.Empty;
                if (result is null) result = r;
                else if (r != result) return result_multiple;
            }
            return result;
        }

        public override string ToString() => _row.ToString();
    }
}
