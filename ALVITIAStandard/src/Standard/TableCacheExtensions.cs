using ALVITIA.DatabaseSchema;

namespace ALVITIA.Standard
{
    public static class TableCacheExtensions
    {
        /// <summary>
        /// The first cached row that matches, or null.
        /// </summary>
        public static T GetRow<T>(this ITableCache<T> cache, Func<T, bool> predicate)
            where T : Model
        {
            return cache.GetBy(predicate).FirstOrDefault();
        }
    }
}
