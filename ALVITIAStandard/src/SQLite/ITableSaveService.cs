namespace ALVITIA.SQLite
{
    /// <summary>
    /// Saves rows: stores them in their local table and queues them for the server.
    /// </summary>
    public interface ITableSaveService
    {
        Task SaveAsync(IModel row);
    }
}
