namespace ALVITIA.Standard
{
    /// <summary>
    /// A dictionary that equals another dictionary with the same entries, so records holding
    /// dictionaries (ids per server) compare by content.
    /// </summary>
    public sealed class EquatableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IEquatable<EquatableDictionary<TKey, TValue>>, INonGenericEquatableDictionary
    {
        public EquatableDictionary()
        {
        }

        public EquatableDictionary(IEnumerable<KeyValuePair<TKey, TValue>> entries) : base(entries)
        {
        }

        public IEnumerable<(object, object)> Tuples => this.Select(kv => ((object)kv.Key, (object)kv.Value));

        public bool Equals(EquatableDictionary<TKey, TValue> other)
        {
            return other != null && Count == other.Count
                && this.All(kv => other.TryGetValue(kv.Key, out var value) && EqualityComparer<TValue>.Default.Equals(kv.Value, value));
        }

        public override bool Equals(object obj) => obj is EquatableDictionary<TKey, TValue> other && Equals(other);

        public override int GetHashCode()
        {
            var hash = 0;
            foreach (var kv in this)
                hash ^= HashCode.Combine(kv.Key, kv.Value);
            return hash;
        }

        public override string ToString() => string.Join(", ", this.Select(kv => $"{kv.Key}={kv.Value}"));
    }
}
