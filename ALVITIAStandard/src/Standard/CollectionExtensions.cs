namespace ALVITIA.Standard
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Adds every item to the collection (sets keep one of equal items).
        /// </summary>
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}
