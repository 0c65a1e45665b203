namespace ALVITIA.DatabaseSchema
{
    /// <summary>
    /// Holds the one shared instance of each table class.
    /// </summary>
    public static class TableFactory<TTable>
        where TTable : Table, new()
    {
        private static readonly Lazy<TTable> _instance = new Lazy<TTable>(() => new TTable());

        public static TTable StaticInstance => _instance.Value;
    }
}
