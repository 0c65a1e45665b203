namespace ALVITIA.Standard
{
    public static class RandomExtensions
    {
        /// <summary>
        /// The items in a random order (Fisher-Yates on a copy; the source is left as it is).
        /// </summary>
        public static IReadOnlyList<T> Shuffle<T>(IEnumerable<T> source)
        {
            var items = source.ToArray();
            for (var i = items.Length - 1; i > 0; i--)
            {
                var j = RandomGenerator.Next(0, i + 1);
                (items[i], items[j]) = (items[j], items[i]);
            }
            return items;
        }
    }
}
