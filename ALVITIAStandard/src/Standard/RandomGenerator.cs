namespace ALVITIA.Standard
{
    /// <summary>
    /// One shared source of random numbers, safe to use from several threads at once.
    /// </summary>
    public static class RandomGenerator
    {
        /// <summary>
        /// A number from min_value (inclusive) to max_value (exclusive).
        /// </summary>
        public static int Next(int min_value, int max_value) => Random.Shared.Next(min_value, max_value);

        /// <summary>
        /// A number from 0 (inclusive) to 1 (exclusive).
        /// </summary>
        public static double NextDouble() => Random.Shared.NextDouble();
    }
}
