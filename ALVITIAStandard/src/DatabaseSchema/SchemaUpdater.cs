using System.Collections.Immutable;
using ALVITIA.SQLite;

namespace ALVITIA.DatabaseSchema
{
    /// <summary>
    /// Brings a database up to the registered tables and the schema declarations: creates the
    /// missing tables and indexes and adds the missing columns. Existing columns and rows are
    /// kept.
    /// </summary>
    public static class SchemaUpdater
    {
        public static void UpdateTables(SQLiteConnection connection)
        {
            connection.RunInTransaction(() =>
            {
                foreach (var definition in Tables.GetTableDefinitionsRaw())
                {
                    UpdateTable(connection, definition.Table);
                }
                // Declared tables no registered table maps: made with the standard columns.
                foreach (var declared in AbstractSchemaDeclaration.DeclaredTables.Values)
                {
                    if (Tables.GetDefinition(declared.Name) == null)
                    {
                        _updateTable(connection, declared.Name, Table.StandardColumns.Select(c => (c.Name, SqlTypes.ToSqlType(c.Type), c.Name == "id" || c.Name == "unique_key")));
                    }
                }
            });
        }

        /// <summary>
        /// Creates or completes one table: its mapped columns, then the columns its declaration
        /// adds.
        /// </summary>
        public static void UpdateTable(SQLiteConnection connection, Table table)
        {
            // Rows the server sends without a column get the column's default, as rows the app writes.
            _updateTable(connection, table.TableName, table.OrderedColumns.Select(c => (c.Name, SqlTypes.ToSqlType(c.Type) + (c.DefaultValue == null ? "" : " DEFAULT 0"), c.IsIndexed)));
        }

        private static void _updateTable(SQLiteConnection connection, string table_name, IEnumerable<(string Name, string SqlType, bool Indexed)> mapped)
        {
            var columns = mapped.ToList();
            if (AbstractSchemaDeclaration.DeclaredTables.TryGetValue(table_name, out var declared))
            {
                foreach (var column in declared.Columns)
                {
                    var at = columns.FindIndex(c => c.Name == column.Name);
                    var indexed = column.Index != RequireIndex.None;
                    if (at < 0)
                    {
                        columns.Add((column.Name, column.SqlType, indexed));
                    }
                    else if (indexed)
                    {
                        columns[at] = (columns[at].Name, columns[at].SqlType, true);
                    }
                }
            }

            var existing = connection.QueryRows($"PRAGMA table_info(\"{table_name}\")").Select(r => (string)r["name"]).ToImmutableHashSet();
            if (existing.Count == 0)
            {
                var definitions = columns.Select(c => c.Name == "primary_key" ? "\"primary_key\" INTEGER PRIMARY KEY" : $"\"{c.Name}\" {c.SqlType}");
                connection.Execute($"CREATE TABLE IF NOT EXISTS \"{table_name}\" ({string.Join(", ", definitions)})");
            }
            else
            {
                foreach (var column in columns.Where(c => !existing.Contains(c.Name)))
                {
                    connection.Execute($"ALTER TABLE \"{table_name}\" ADD COLUMN \"{column.Name}\" {column.SqlType}");
                }
            }
            foreach (var column in columns.Where(c => c.Indexed))
            {
                connection.Execute($"CREATE INDEX IF NOT EXISTS \"idx_{table_name}_{column.Name}\" ON \"{table_name}\" (\"{column.Name}\")");
            }
        }
    }
}
