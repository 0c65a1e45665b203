using System.Collections.Immutable;

namespace ALVITIA.SQLite
{
    /// <summary>
    /// A connection that queries run on (<see cref="SQLiteConnection"/>, or a connection wrapping
    /// one).
    /// </summary>
    public interface IQueryConnection
    {
        ImmutableArray<T> Query<T>(string sql, params object[] args);

        T ExecuteScalar<T>(string sql, params object[] args);
    }
}
