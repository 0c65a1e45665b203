namespace ALVITIA.Standard
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Whether the value equals one of the given values.
        /// </summary>
        public static bool IsAny<T>(this T value, params T[] values)
        {
            return values != null && values.Contains(value);
        }

        public static bool IsAny<T>(this T value, IEnumerable<T> values)
        {
            return values != null && values.Contains(value);
        }

        /// <summary>
        /// Whether the value equals none of the given values.
        /// </summary>
        public static bool IsNone<T>(this T value, params T[] values)
        {
            return !value.IsAny(values);
        }

        /// <summary>
        /// The items' texts with the separator between them (null items as empty text).
        /// </summary>
        public static string Join<T>(this IEnumerable<T> items, string separator = "\n")
        {
            return string.Join(separator, items);
        }
    }
}
