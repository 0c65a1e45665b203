namespace ALVITIA.Standard
{
    public static class EquatableListExtensions
    {
        public static EquatableList<T> ToEquatableList<T>(this IEnumerable<T> items) => new EquatableList<T>(items ?? Enumerable.Empty<T>());
    }
}
