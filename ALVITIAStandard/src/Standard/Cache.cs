namespace ALVITIA.Standard
{
    /// <summary>
    /// A per-wrapper cache (see <see cref="KeyedCache{TKey, TValue}"/>) that holds its values.
    /// </summary>
    public sealed class Cache<TKey, TValue> : KeyedCache<TKey, TValue>
    {
        internal Cache() : base(ReferenceFlags.None)
        {
        }
    }

    public static class Cache
    {
        public static Cache<TKey, TValue> Create<TKey, TValue>() => new Cache<TKey, TValue>();
    }
}
