using System.Collections.Concurrent;
using System.Collections.Immutable;

namespace ALVITIA.DatabaseSchema
{
    /// <summary>
    /// Base of the schema declarations: their constructors declare the tables, columns, foreign
    /// keys and relations the local database must hold. Declarations of all instances add up in
    /// one registry, which <see cref="SchemaUpdater"/> applies to a database.
    /// </summary>
    public abstract class AbstractSchemaDeclaration
    {
        /// <summary>
        /// A declared column: its name, the type name of the declaration ("string", "uint",
        /// "long?", "UnixTimestamp", "RowIdentifier", ...) and its index.
        /// </summary>
        public sealed class DeclaredColumn
        {
            public DeclaredColumn(string name, string type, RequireIndex index)
            {
                Name = name;
                Type = type;
                Index = index;
            }

            public string Name { get; }

            public string Type { get; }

            public RequireIndex Index { get; }

            public string SqlType => SqlTypes.ToSqlType(Type);
        }

        /// <summary>
        /// A declared table with its columns in declaration order and its relations (column to
        /// the table it refers to).
        /// </summary>
        public sealed class DeclaredTable
        {
            private ImmutableList<DeclaredColumn> _columns = ImmutableList<DeclaredColumn>.Empty;
            private ImmutableDictionary<string, string> _relations = ImmutableDictionary<string, string>.Empty;

            public DeclaredTable(string name)
            {
                Name = name;
            }

            public string Name { get; }

            public ImmutableList<DeclaredColumn> Columns => _columns;

            public ImmutableDictionary<string, string> Relations => _relations;

            internal void SetColumn(DeclaredColumn column)
            {
                lock (this)
                {
                    var existing = _columns.FindIndex(c => c.Name == column.Name);
                    _columns = existing < 0 ? _columns.Add(column) : _columns.SetItem(existing, column);
                }
            }

            internal void SetRelation(string column, string target_table)
            {
                lock (this)
                {
                    _relations = _relations.SetItem(column, target_table);
                }
            }
        }

        private static readonly ConcurrentDictionary<string, DeclaredTable> _tables = new ConcurrentDictionary<string, DeclaredTable>();

        /// <summary>
        /// Every table declared so far, by name.
        /// </summary>
        public static IReadOnlyDictionary<string, DeclaredTable> DeclaredTables => _tables;

        protected void RequireTable(string table)
        {
            _tables.GetOrAdd(table, name => new DeclaredTable(name));
        }

        /// <summary>
        /// Declares a column; a repeated declaration replaces the earlier one.
        /// </summary>
        protected void RequireColumn(string table, string column, string type = "string", RequireIndex unique = RequireIndex.None)
        {
            _tables.GetOrAdd(table, name => new DeclaredTable(name)).SetColumn(new DeclaredColumn(column, type ?? "string", unique));
        }

        /// <summary>
        /// Declares a column that holds the id of a row of another table.
        /// </summary>
        protected void RequireForeignKey(string table, string column, RequireIndex index = RequireIndex.Required)
        {
            RequireColumn(table, column, "RowIdentifier", index);
        }

        /// <summary>
        /// Declares which table the ids in a column refer to.
        /// </summary>
        protected void RequireRelation(string table, string column, string target_table)
        {
            _tables.GetOrAdd(table, name => new DeclaredTable(name)).SetRelation(column, target_table);
        }
    }
}
