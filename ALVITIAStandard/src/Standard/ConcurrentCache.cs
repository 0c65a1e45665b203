namespace ALVITIA.Standard
{
    /// <summary>
    /// A per-wrapper cache (see <see cref="KeyedCache{TKey, TValue}"/>) that holds its values.
    /// </summary>
    public sealed class ConcurrentCache<TKey, TValue> : KeyedCache<TKey, TValue>
    {
        internal ConcurrentCache() : base(ReferenceFlags.None)
        {
        }
    }

    public static class ConcurrentCache
    {
        public static ConcurrentCache<TKey, TValue> Create<TKey, TValue>() => new ConcurrentCache<TKey, TValue>();
    }
}
