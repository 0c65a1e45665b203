using System.Collections;
using System.Collections.Immutable;

namespace ALVITIA.Standard
{
    /// <summary>
    /// A dictionary any thread may change: each change swaps in a new immutable dictionary
    /// atomically, so readers see a consistent snapshot (<see cref="ImmutableDictionary"/>).
    /// </summary>
    public sealed class AtomicDictionary<TKey, TValue> : IReadOnlyDictionary<TKey, TValue>
    {
        private ImmutableDictionary<TKey, TValue> _items = ImmutableDictionary<TKey, TValue>.Empty;

        public ImmutableDictionary<TKey, TValue> ImmutableDictionary => _items;

        /// <summary>
        /// The value of the key; setting adds or replaces it. Reading a missing key throws.
        /// </summary>
        public TValue this[TKey key]
        {
            get => _items[key];
            set => ImmutableInterlocked.Update(ref _items, items => items.SetItem(key, value));
        }

        public int Count => _items.Count;
        public IEnumerable<TKey> Keys => _items.Keys;
        public IEnumerable<TValue> Values => _items.Values;

        /// <summary>
        /// Adds or replaces the value of the key.
        /// </summary>
        public void Add(TKey key, TValue value) => this[key] = value;

        public bool Remove(TKey key) => ImmutableInterlocked.TryRemove(ref _items, key, out _);

        public void Clear() => ImmutableInterlocked.Update(ref _items, items => items.Clear());

        public TValue GetValueOrDefault(TKey key, TValue default_value = default) => _items.TryGetValue(key, out var value) ? value : default_value;

        /// <summary>
        /// The key's value, made and added by the factory when missing.
        /// </summary>
        public TValue GetOrAdd(TKey key, Func<TKey, TValue> factory) => ImmutableInterlocked.GetOrAdd(ref _items, key, factory);

        public TValue GetOrAddValue(TKey key, Func<TKey, TValue> factory) => GetOrAdd(key, factory);
        public TValue GetOrAddValue(TKey key, Func<TValue> factory) => GetOrAdd(key, _ => factory());

        public bool ContainsKey(TKey key) => _items.ContainsKey(key);
        public bool TryGetValue(TKey key, out TValue value) => _items.TryGetValue(key, out value);

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
