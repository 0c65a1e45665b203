namespace ALVITIA.Expressions
{
    /// <summary>
    /// Caches one value together with the key it was made for; Get makes the value again when
    /// the current key differs. Readers and writers may race: the pair is swapped as a whole.
    /// </summary>
    public sealed class SingleValueConcurrentCache<TKey, TValue>
    {
        private sealed class Entry
        {
            public TKey Key;
            public TValue Value;
        }

        private volatile Entry _entry;

        public TValue Get(Wrapper wrapper, Func<TKey> key_func, Func<TValue> value_func)
        {
            var key = key_func();
            var entry = _entry;
            if (entry != null && EqualityComparer<TKey>.Default.Equals(entry.Key, key))
            {
                return entry.Value;
            }
            entry = new Entry { Key = key, Value = value_func() };
            _entry = entry;
            return entry.Value;
        }
    }
}
