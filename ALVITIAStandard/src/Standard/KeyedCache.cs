using System.Collections.Concurrent;

namespace ALVITIA.Standard
{
    /// <summary>
    /// Values made per wrapper and key on first use and kept (see <see cref="ReferenceFlags"/>)
    /// until <see cref="Clear"/> or <see cref="Reference.Reset"/>. Safe to use from any thread; a
    /// value may be made twice when two threads ask at once, the first one made is kept.
    /// </summary>
    public abstract class KeyedCache<TKey, TValue> : Reference.IResettable
    {
        private readonly ReferenceFlags _flags;
        private readonly ConcurrentDictionary<(int wrapper_id, TKey key), (object value, DateTime created)> _values = new ConcurrentDictionary<(int, TKey), (object, DateTime)>();

        protected KeyedCache(ReferenceFlags flags)
        {
            _flags = flags;
            Reference.Register(this);
        }

        public TValue Get(global::Wrapper wrapper, TKey key, Func<TValue> factory)
        {
            return Get(wrapper, key, _ => factory());
        }

        public TValue Get(global::Wrapper wrapper, TKey key, Func<TKey, TValue> factory)
        {
            var cache_key = (wrapper?.Id.Value ?? 0, key);
            if (_values.TryGetValue(cache_key, out var stored) && Reference.TryRead(stored.value, stored.created, _flags, out TValue value))
                return value;
            value = factory(key);
            var entry = (Reference.Wrap(value, _flags), DateTime.UtcNow);
            _values.AddOrUpdate(cache_key, entry, (k, old) => Reference.TryRead(old.value, old.created, _flags, out TValue _) ? old : entry);
            return Reference.TryRead(_values[cache_key].value, _values[cache_key].created, _flags, out TValue kept) ? kept : value;
        }

        public void Clear()
        {
            _values.Clear();
        }

        public void Reset(global::Wrapper wrapper)
        {
            foreach (var key in _values.Keys.Where(k => k.wrapper_id == wrapper.Id.Value).ToList())
                _values.TryRemove(key, out _);
        }

        void Reference.IResettable.Refresh(global::Wrapper wrapper) => Reset(wrapper);
    }
}
