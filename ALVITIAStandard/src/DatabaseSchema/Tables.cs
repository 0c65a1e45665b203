using System.Collections.Immutable;
using System.Reflection;
using ALVITIA.Standard.Attributes;

namespace ALVITIA.DatabaseSchema
{
    /// <summary>
    /// The registry of the app's tables, filled once at startup by the modules
    /// (<c>Assembly_Module_Retail.LoadAssemblies</c>) and read by services, sync and caches.
    /// </summary>
    public static class Tables
    {
        private static ImmutableArray<TableDefinition> _definitions = ImmutableArray<TableDefinition>.Empty;
        private static ImmutableDictionary<Type, TableDefinition> _by_model_type = ImmutableDictionary<Type, TableDefinition>.Empty;
        private static ImmutableDictionary<string, TableDefinition> _by_table_name = ImmutableDictionary<string, TableDefinition>.Empty;
        private static readonly object _lock = new object();

        /// <summary>
        /// Adds the definitions; a later definition of the same table or model replaces the
        /// earlier one.
        /// </summary>
        public static void Register(IEnumerable<TableDefinition> definitions)
        {
            lock (_lock)
            {
                var list = _definitions.ToBuilder();
                foreach (var definition in definitions)
                {
                    list.RemoveAll(d => d.TableName == definition.TableName || d.ModelType == definition.ModelType);
                    list.Add(definition);
                }
                _definitions = list.ToImmutable();
                _by_model_type = _definitions.ToImmutableDictionary(d => d.ModelType);
                _by_table_name = _definitions.ToImmutableDictionary(d => d.TableName);
            }
        }

        public static ImmutableArray<TableDefinition> GetTableDefinitionsRaw() => _definitions;

        /// <summary>
        /// The tables the app syncs with the server (<see cref="IApplicationInfo.IsTableSyncable(Wrapper, string)"/>);
        /// all of them when the app says nothing.
        /// </summary>
        public static ImmutableArray<TableDefinition> GetTableDefinitionsSyncable(Wrapper wrapper, Server server)
        {
            var app = global::Platform.ApplicationDetails;
            return _definitions
                .Where(d => app == null || (app.IsTableSyncable(wrapper, d.TableName) && app.IsTableSyncable(wrapper, d.TableName, server)))
                .ToImmutableArray();
        }

        /// <summary>
        /// The definition of a model type, or of the model type that a table class maps.
        /// </summary>
        public static TableDefinition GetDefinition(Type type)
        {
            if (type == null)
            {
                return null;
            }
            if (_by_model_type.TryGetValue(type, out var definition))
            {
                return definition;
            }
            return _definitions.FirstOrDefault(d => d.ModelType.IsAssignableFrom(type) && d.ModelType != typeof(object))
                ?? _definitions.FirstOrDefault(d => typeof(Table).IsAssignableFrom(type) && d.Table.GetType() == type);
        }

        public static TableDefinition GetDefinition(string table_name)
        {
            return table_name != null && _by_table_name.TryGetValue(table_name, out var definition) ? definition : null;
        }

        /// <summary>
        /// The table name of a model type: from its registration, else from its [Table] attribute.
        /// </summary>
        public static string GetTableName(Type type)
        {
            return GetDefinition(type)?.TableName ?? type?.GetCustomAttribute<TableAttribute>()?.Name;
        }

        public static Table GetTable(Type type) => GetDefinition(type)?.Table;

        public static Table GetTable(string table_name) => GetDefinition(table_name)?.Table;

        public static Type GetModelType(string table_name) => GetDefinition(table_name)?.ModelType;

        public static ModelFactory GetFactory(Type type) => GetDefinition(type)?.ModelFactory;

        public static Func<Wrapper, IService> GetService(Type type) => GetDefinition(type)?.ServiceFunc;

        /// <summary>
        /// The server module and service name that answer for the table of a model type.
        /// </summary>
        public static (string WrapperName, string ServiceName) GetZendInfo(Type type)
        {
            var definition = GetDefinition(type);
            return (definition?.WrapperName, definition?.ServiceName);
        }
    }
}
