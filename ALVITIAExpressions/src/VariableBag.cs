using System.Collections.Immutable;

namespace ALVITIA.Expressions
{
    /// <summary>
    /// Variables of one scope by name. The bag may be shared between contexts and threads (the
    /// process scope is static), so writes swap an immutable dictionary atomically.
    /// </summary>
    public sealed class VariableBag<T>
    {
        private ImmutableDictionary<Identifier, T> _variables = ImmutableDictionary<Identifier, T>.Empty;

        public int Count => _variables.Count;

        public void SetVariable(Identifier name, T value)
        {
            ImmutableInterlocked.AddOrUpdate(ref _variables, name, value, (k, v) => value);
        }

        public bool TryGetVariable(Identifier name, out T value) => _variables.TryGetValue(name, out value);

        public bool HasVariable(Identifier name) => _variables.ContainsKey(name);

        public T GetVariable(Identifier name, T default_value = default) => _variables.TryGetValue(name, out var value) ? value : default_value;

        public IEnumerable<(Identifier, T)> GetAll() => _variables.OrderBy(kv => kv.Key.Value, StringComparer.Ordinal).Select(kv => (kv.Key, kv.Value));

        /// <summary>
        /// False when the bag is empty, so callers can skip a section for it.
        /// </summary>
        public bool TryGetAll(out IEnumerable<(Identifier, T)> all)
        {
            all = GetAll();
            return _variables.Count > 0;
        }
    }
}
