namespace ALVITIA.DatabaseSchema
{
    /// <summary>
    /// The rows of a table held in memory (see <see cref="TableCache{T}"/>).
    /// </summary>
    public interface ITableCache
    {
        Model GetById(ServerIdentifier server_id, RowIdentifier id);

        /// <summary>
        /// The rows with the guid on the server; empty when there is none.
        /// </summary>
        IReadOnlyList<Model> GetByGuid(ServerIdentifier server_id, string guid);
    }

    public interface ITableCache<T> : ITableCache
        where T : Model
    {
        IReadOnlyList<T> GetAll();

        IReadOnlyList<T> GetBy(Func<T, bool> predicate);

        new T GetById(ServerIdentifier server_id, RowIdentifier id);

        new IReadOnlyList<T> GetByGuid(ServerIdentifier server_id, string guid);
    }
}
