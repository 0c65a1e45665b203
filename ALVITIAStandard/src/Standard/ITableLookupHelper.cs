using System.Collections.Generic;

namespace ALVITIA.Standard
{
    /// <summary>
    /// Finds the rows of a table whose column holds a value, caching the results per wrapper.
    /// Null when nothing matched.
    /// </summary>
    public interface ITableLookupHelper
    {
        IReadOnlyList<T> Lookup<T>(ServerIdentifier server_id, string column_name, RowIdentifier column_value) where T : class, IModel;

        IReadOnlyList<T> Lookup<T>(ServerIdentifier server_id, string column_name, string column_value) where T : class, IModel;

        void ClearCache();

        /// <summary>
        /// Forgets the cached rows of one column value, so the next lookup reads them again.
        /// </summary>
        void ClearCache<T>(ServerIdentifier server_id, string column_name, string column_value) where T : class, IModel;
    }
}
