namespace ALVITIA
{
    /// <summary>
    /// Collection helpers called by class name (<c>StandardCollectionExtensions.Join(...)</c>).
    /// </summary>
    public static class StandardCollectionExtensions
    {
        public static bool IsAny<T>(T value, IEnumerable<T> values) => values != null && values.Contains(value);

        public static string Join<T>(IEnumerable<T> items, string separator) => string.Join(separator, items ?? Enumerable.Empty<T>());
    }
}
