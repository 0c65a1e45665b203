namespace ALVITIA.Standard
{
    /// <summary>
    /// A per-wrapper cache (see <see cref="KeyedCache{TKey, TValue}"/>) that holds its values.
    /// </summary>
    public sealed class AtomicCache<TKey, TValue> : KeyedCache<TKey, TValue>
    {
        internal AtomicCache() : base(ReferenceFlags.None)
        {
        }
    }

    public static class AtomicCache
    {
        public static AtomicCache<TKey, TValue> Create<TKey, TValue>() => new AtomicCache<TKey, TValue>();
    }
}
