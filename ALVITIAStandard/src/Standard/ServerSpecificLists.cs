using System.Collections.Immutable;

namespace ALVITIA.Standard
{
    /// <summary>
    /// Lists of a user that differ by server (division ids). Indexed by server, it gives that
    /// server's list (empty for a server that has none); enumerated, every distinct item of all
    /// servers.
    /// </summary>
    public sealed class ServerSpecificLists<T> : IEnumerable<T>
    {
        private readonly IReadOnlyList<(ServerIdentifier server_id, ImmutableArray<T> items)> _lists;

        public ServerSpecificLists(IEnumerable<(ServerIdentifier server_id, ImmutableArray<T> items)> lists)
        {
            _lists = lists.ToList();
        }

        public ImmutableArray<T> this[ServerIdentifier server_id]
        {
            get
            {
                foreach (var (id, items) in _lists)
                    if (id == server_id)
                        return items;
                return ImmutableArray<T>.Empty;
            }
        }

        public ImmutableArray<T> this[Func<ServerIdentifier> server_id] => this[server_id()];

        /// <summary>
        /// The list of each server.
        /// </summary>
        public IEnumerable<ImmutableArray<T>> Values => _lists.Select(l => l.items);

        /// <summary>
        /// Each server with its list.
        /// </summary>
        public IReadOnlyList<(ServerIdentifier server_id, ImmutableArray<T> items)> Tuples => _lists;

        /// <summary>
        /// How many distinct items all servers' lists hold together: 0 when no server has any.
        /// </summary>
        public int Length => this.Count();

        public IEnumerator<T> GetEnumerator() => _lists.SelectMany(l => l.items).Distinct().GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => string.Join(",", this);
    }
}
