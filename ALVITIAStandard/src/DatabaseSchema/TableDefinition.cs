namespace ALVITIA.DatabaseSchema
{
    /// <summary>
    /// One registered table: its name, the server module ("wrapper") and service that answer for
    /// it, its model type, the shared table instance, the model factory and the service lookup.
    /// </summary>
    public sealed class TableDefinition
    {
        private readonly Func<Table> _table_func;

        public TableDefinition(string table_name, string wrapper_name, string service_name, Type model_type, Func<Table> table_func, ModelFactory model_factory, Func<Wrapper, IService> service_func)
        {
            TableName = table_name;
            WrapperName = wrapper_name;
            ServiceName = service_name;
            ModelType = model_type;
            _table_func = table_func;
            ModelFactory = model_factory;
            ServiceFunc = service_func;
        }

        public string TableName { get; }

        public string WrapperName { get; }

        public string ServiceName { get; }

        public Type ModelType { get; }

        public Table Table => _table_func();

        public ModelFactory ModelFactory { get; }

        public Func<Wrapper, IService> ServiceFunc { get; }
    }
}
