namespace ALVITIA.DatabaseSchema
{
    /// <summary>
    /// The rows of a table held in memory (see <see cref="TableCache{T}"/>).
    /// </summary>
    public interface ITableCache
    {
        Model GetById(ServerIdentifier server_id, RowIdentifier id);

        Model GetByGuid(ServerIdentifier server_id, string guid);
    }

    public interface ITableCache<T> : ITableCache
        where T : Model
    {
        IReadOnlyList<T> GetAll();

        IReadOnlyList<T> GetBy(Func<T, bool> predicate);

        new T GetById(ServerIdentifier server_id, RowIdentifier id);

        new T GetByGuid(ServerIdentifier server_id, string guid);
    }
}
