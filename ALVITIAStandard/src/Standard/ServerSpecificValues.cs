namespace ALVITIA.Standard
{
    /// <summary>
    /// Values of a user that differ by server (ids, names, divisions). Indexed by server, it gives
    /// that server's first value, or the fallback for a server that has none; enumerated, it gives
    /// every distinct value.
    /// </summary>
    public sealed class ServerSpecificValues<T> : IEnumerable<T>
    {
        private readonly IReadOnlyList<(ServerIdentifier server_id, T value)> _values;
        private readonly T _fallback;

        public ServerSpecificValues(IEnumerable<(ServerIdentifier server_id, T value)> values, T fallback = default)
        {
            _values = values.ToList();
            _fallback = fallback;
        }

        public T this[ServerIdentifier server_id]
        {
            get
            {
                foreach (var (id, value) in _values)
                    if (id == server_id)
                        return value;
                return _fallback;
            }
        }

        /// <summary>
        /// The value of the server the function names, asked for only now.
        /// </summary>
        public T this[Func<ServerIdentifier> server_id] => this[server_id()];

        /// <summary>
        /// The first value of the first server, or the fallback.
        /// </summary>
        public T DefaultValue => _values.Count > 0 ? _values[0].value : _fallback;

        public IEnumerable<T> Values => _values.Select(v => v.value).Distinct();

        /// <summary>
        /// How many distinct values there are (0: the user is known to no server).
        /// </summary>
        public int Length => Values.Count();

        public IEnumerator<T> GetEnumerator() => Values.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => string.Join(", ", Values);

        /// <summary>
        /// Each server's first value, keyed by server.
        /// </summary>
        public static implicit operator EquatableDictionary<ServerIdentifier, T>(ServerSpecificValues<T> values)
        {
            if (values == null)
                return null;
            var dictionary = new EquatableDictionary<ServerIdentifier, T>();
            foreach (var (server_id, value) in values._values)
                dictionary.TryAdd(server_id, value);
            return dictionary;
        }
    }
}
