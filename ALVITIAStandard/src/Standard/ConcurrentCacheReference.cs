namespace ALVITIA.Standard
{
    /// <summary>
    /// A per-wrapper cache (see <see cref="KeyedCache{TKey, TValue}"/>) that keeps its values as the
    /// flags say.
    /// </summary>
    public sealed class ConcurrentCacheReference<TKey, TValue> : KeyedCache<TKey, TValue>
    {
        internal ConcurrentCacheReference(ReferenceFlags flags) : base(flags)
        {
        }
    }

    public static class ConcurrentCacheReference
    {
        public static ConcurrentCacheReference<TKey, TValue> Create<TKey, TValue>(ReferenceFlags flags = ReferenceFlags.None) => new ConcurrentCacheReference<TKey, TValue>(flags);
    }
}
