using System.Collections.Immutable;

namespace ALVITIA.DatabaseSchema
{
    /// <summary>
    /// The rows a loader gives, held in memory and looked up by server and id or guid. The rows
    /// are loaded on first use and again after anything was written to the database
    /// (<see cref="TableChanges"/>).
    /// </summary>
    public sealed class TableCache<T> : ITableCache<T>
        where T : Model
    {
        private sealed class Snapshot
        {
            public long Version;
            public ImmutableArray<T> Rows;
            public ImmutableDictionary<(ServerIdentifier, RowIdentifier), T> ById;
            public ILookup<(ServerIdentifier, string), T> ByGuid;
        }

        private readonly Wrapper _wrapper;
        private readonly Func<IReadOnlyList<T>> _loader;
        private readonly object _lock = new object();
        private Snapshot _snapshot;

        public TableCache(Wrapper wrapper, Func<IReadOnlyList<T>> loader)
        {
            _wrapper = wrapper;
            _loader = loader ?? throw new ArgumentNullException(nameof(loader));
        }

        private Snapshot _current()
        {
            var version = TableChanges.Version;
            var snapshot = _snapshot;
            if (snapshot != null && snapshot.Version == version)
            {
                return snapshot;
            }
            lock (_lock)
            {
                if (_snapshot != null && _snapshot.Version == version)
                {
                    return _snapshot;
                }
                var rows = (_loader() ?? Array.Empty<T>()).Where(r => r != null).ToImmutableArray();
                // The first row of a key wins, as the loader orders them.
                var by_id = ImmutableDictionary.CreateBuilder<(ServerIdentifier, RowIdentifier), T>();
                foreach (var row in rows)
                {
                    by_id.TryAdd((row.server_id, row.id), row);
                }
                _snapshot = new Snapshot { Version = version, Rows = rows, ById = by_id.ToImmutable(), ByGuid = rows.Where(r => !string.IsNullOrEmpty(r.guid)).ToLookup(r => (r.server_id, r.guid)) };
                return _snapshot;
            }
        }

        public IReadOnlyList<T> GetAll() => _current().Rows;

        public IReadOnlyList<T> GetBy(Func<T, bool> predicate) => _current().Rows.Where(predicate).ToImmutableArray();

        /// <summary>
        /// Server id 0 (none or any) finds the row with that id on any server, as a lookup in the database does.
        /// </summary>
        public T GetById(ServerIdentifier server_id, RowIdentifier id) => server_id == ServerIdentifier.None ? _current().Rows.FirstOrDefault(r => r.id == id)
            : _current().ById.TryGetValue((server_id, id), out var row) ? row : null;

        public IReadOnlyList<T> GetByGuid(ServerIdentifier server_id, string guid) => guid == null ? ImmutableArray<T>.Empty : _current().ByGuid[(server_id, guid)].ToImmutableArray();

        Model ITableCache.GetById(ServerIdentifier server_id, RowIdentifier id) => GetById(server_id, id);

        IReadOnlyList<Model> ITableCache.GetByGuid(ServerIdentifier server_id, string guid) => GetByGuid(server_id, guid);
    }
}
