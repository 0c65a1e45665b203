namespace ALVITIA.DatabaseSchema
{
    /// <summary>
    /// A table service seen without its model type (by expressions and lookups): rows come back
    /// as <see cref="Model"/>.
    /// </summary>
    public interface INonGenericBaseTableService
    {
        LookupMode LookupMode { get; }

        Model GetById(ServerIdentifier server_id, RowIdentifier id);

        IReadOnlyList<Model> GetByGuid(ServerIdentifier server_id, string guid);

        Model GetRow(string sql);

        IReadOnlyList<Model> GetBy(string sql);

        IReadOnlyList<Model> GetByUnfiltered(string sql);

        Model CreateModel(ServerIdentifier server_id);

        ITableCache GetTableCacheUnfiltered();

        /// <summary>
        /// The column name as the table's SQL writes it (GETFIELD in SQL).
        /// </summary>
        string TransformColumnNameForSql(string column_name_given);
    }
}
