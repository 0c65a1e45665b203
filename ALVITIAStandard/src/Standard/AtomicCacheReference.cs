namespace ALVITIA.Standard
{
    /// <summary>
    /// A per-wrapper cache (see <see cref="KeyedCache{TKey, TValue}"/>) that keeps its values as the
    /// flags say.
    /// </summary>
    public sealed class AtomicCacheReference<TKey, TValue> : KeyedCache<TKey, TValue>
    {
        internal AtomicCacheReference(ReferenceFlags flags) : base(flags)
        {
        }
    }

    public static class AtomicCacheReference
    {
        public static AtomicCacheReference<TKey, TValue> Create<TKey, TValue>(ReferenceFlags flags = ReferenceFlags.None) => new AtomicCacheReference<TKey, TValue>(flags);
    }
}
