namespace ALVITIA.Standard
{
    /// <summary>
    /// A per-wrapper cache (see <see cref="KeyedCache{TKey, TValue}"/>) that keeps its values as the
    /// flags say.
    /// </summary>
    public sealed class CacheReference<TKey, TValue> : KeyedCache<TKey, TValue>
    {
        internal CacheReference(ReferenceFlags flags) : base(flags)
        {
        }
    }

    public static class CacheReference
    {
        public static CacheReference<TKey, TValue> Create<TKey, TValue>(ReferenceFlags flags = ReferenceFlags.None) => new CacheReference<TKey, TValue>(flags);
    }
}
