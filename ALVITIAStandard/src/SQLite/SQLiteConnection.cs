using System.Threading;
using System.Collections.Immutable;
using System.Reflection;
using ALVITIA.DatabaseSchema;
using Microsoft.Data.Sqlite;
using SQLite.Net;
using SQLite.Net.Interop;

namespace ALVITIA.SQLite
{
    /// <summary>
    /// One open SQLite database file (Microsoft.Data.Sqlite). Statements take their values as
    /// positional <c>?</c> arguments; models are read and written through their table's mapped
    /// columns. Calls are serialised on the connection; SQLite failures come out as the
    /// <see cref="DatabaseBaseException"/> kinds the framework handles (busy, corrupted, schema,
    /// reconnect, unknown).
    /// </summary>
    public sealed class SQLiteConnection : IQueryConnection, IDisposable
    {
        private readonly object _lock = new object();
        private SqliteConnection _connection;
        private SqliteTransaction _transaction;

        public SQLiteConnection(string path, Wrapper wrapper = null)
        {
            DatabasePath = path ?? throw new ArgumentNullException(nameof(path));
            Wrapper = wrapper;
            var builder = new SqliteConnectionStringBuilder { DataSource = path, Mode = SqliteOpenMode.ReadWriteCreate, Pooling = false, DefaultTimeout = 30 };
            _connection = new SqliteConnection(builder.ToString());
            _run(() =>
            {
                _connection.Open();
                return 0;
            });
        }

        public string DatabasePath { get; }

        public Wrapper Wrapper { get; }

        internal SqliteConnection InnerConnection => _connection ?? throw new DatabaseNeedsReconnectException(Result.Misuse, $"The connection to {DatabasePath} is closed.");

        public int Execute(string sql, params object[] args)
        {
            return _run(() =>
            {
                using var command = _createCommand(sql, args);
                var count = command.ExecuteNonQuery();
                TableChanges.Changed();
                return count;
            });
        }

        /// <summary>
        /// The first column of the first row, converted to <typeparamref name="T"/>; default when
        /// there is no row.
        /// </summary>
        public T ExecuteScalar<T>(string sql, params object[] args)
        {
            return _run(() =>
            {
                using var command = _createCommand(sql, args);
                var value = command.ExecuteScalar();
                return value == null ? default(T) : (T)SqlValues.FromSql(value, typeof(T));
            });
        }

        /// <summary>
        /// The rows as column name to value.
        /// </summary>
        public ImmutableArray<ImmutableDictionary<string, object>> QueryRows(string sql, params object[] args)
        {
            return _run(() =>
            {
                using var command = _createCommand(sql, args);
                using var reader = command.ExecuteReader();
                var rows = ImmutableArray.CreateBuilder<ImmutableDictionary<string, object>>();
                while (reader.Read())
                {
                    var row = ImmutableDictionary.CreateBuilder<string, object>();
                    for (var i = 0; i < reader.FieldCount; i++)
                    {
                        row[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                    }
                    rows.Add(row.ToImmutable());
                }
                return rows.ToImmutable();
            });
        }

        /// <summary>
        /// The rows as <typeparamref name="T"/>: models of a registered table, strings and values
        /// (the first column), or plain classes whose properties or fields are named like the columns.
        /// </summary>
        public ImmutableArray<T> Query<T>(string sql, params object[] args)
        {
            return QueryRows(sql, args).Select(row => (T)Materialize(typeof(T), row)).ToImmutableArray();
        }

        public object Materialize(Type type, IReadOnlyDictionary<string, object> row)
        {
            if (type == typeof(string) || type.IsValueType)
            {
                return row.Values.FirstOrDefault() is object first ? SqlValues.FromSql(first, type) : (type.IsValueType ? Activator.CreateInstance(type) : null);
            }
            if (typeof(Model).IsAssignableFrom(type))
            {
                var model = CreateModel(type);
                foreach (var (name, value) in row)
                {
                    var column = model.Table.GetColumn(name);
                    if (column != null)
                    {
                        model.SetColumnValue(column, value);
                    }
                    else
                    {
                        model.SetPropertyValue(name, value);
                    }
                }
                model.IsSavedLocally = true;
                model.Load();
                return model;
            }
            var obj = Activator.CreateInstance(type, true);
            foreach (var (name, value) in row)
            {
                var property = type.GetProperty(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (property != null && property.CanWrite)
                {
                    property.SetValue(obj, SqlValues.FromSql(value, property.PropertyType));
                    continue;
                }
                var field = type.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                field?.SetValue(obj, SqlValues.FromSql(value, field.FieldType));
            }
            return obj;
        }

        /// <summary>
        /// An empty model of a stored row, made by its table's registered factory.
        /// </summary>
        public Model CreateModel(Type model_type)
        {
            var parameters = new ModelParameters { Mode = ModelCreationMode.Upsert, Wrapper = Wrapper };
            var factory = Tables.GetFactory(model_type);
            var model = factory != null
                ? factory(parameters)
                : (Model)Activator.CreateInstance(model_type, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { parameters }, null);
            return model;
        }

        public int Insert(object obj, Type type) => _write(obj, type, "INSERT");

        public int InsertOrReplace(object obj, Type type) => _write(obj, type, "INSERT OR REPLACE");

        /// <summary>
        /// Writes all mapped columns of the row over the stored row with its primary key.
        /// </summary>
        public int Update(object obj, Type type)
        {
            var model = _asModel(obj);
            var table = model.Table;
            var columns = table.OrderedColumns.Where(c => c.Name != "primary_key").ToList();
            var sql = $"UPDATE \"{table.TableName}\" SET {string.Join(", ", columns.Select(c => $"\"{c.Name}\" = ?"))} WHERE \"primary_key\" = ?";
            var args = columns.Select(c => model.GetColumnValue(c)).Append(model.primary_key).ToArray();
            return Execute(sql, args);
        }

        public int Delete<T>(object primary_key)
        {
            var table_name = Tables.GetTableName(typeof(T)) ?? throw new ArgumentException($"{typeof(T).Name} is not the model of a registered table.");
            return Execute($"DELETE FROM \"{table_name}\" WHERE \"primary_key\" = ?", primary_key);
        }

        private int _write(object obj, Type type, string verb)
        {
            var model = _asModel(obj);
            var table = model.Table;
            // Without a primary key SQLite assigns the next one.
            var columns = table.OrderedColumns.Where(c => c.Name != "primary_key" || model.primary_key > 0).ToList();
            var sql = $"{verb} INTO \"{table.TableName}\" ({string.Join(", ", columns.Select(c => $"\"{c.Name}\""))}) VALUES ({string.Join(", ", columns.Select(c => "?"))})";
            var args = columns.Select(c => model.GetColumnValue(c)).ToArray();
            return _run(() =>
            {
                using var command = _createCommand(sql, args);
                var count = command.ExecuteNonQuery();
                if (model.primary_key <= 0)
                {
                    using var last = _createCommand("SELECT last_insert_rowid()", Array.Empty<object>());
                    model.primary_key = (long)last.ExecuteScalar();
                }
                model.IsSavedLocally = true;
                TableChanges.Changed();
                return count;
            });
        }

        private static Model _asModel(object obj)
        {
            return obj as Model ?? throw new ArgumentException($"Only models of a table can be written, not {obj?.GetType().Name ?? "null"}.");
        }

        /// <summary>
        /// Runs the action in a transaction that commits when it returns and rolls back when it
        /// throws. Inside a running transaction the action simply joins it.
        /// </summary>
        public void RunInTransaction(Action action)
        {
            if (_transaction != null)
            {
                action();
                return;
            }
            using var transaction = UseTransaction();
            action();
            transaction.Commit();
        }

        /// <summary>
        /// Begins a transaction; disposing it without <see cref="SQLiteTransaction.Commit"/>
        /// rolls it back.
        /// </summary>
        public SQLiteTransaction UseTransaction()
        {
            return _run(() =>
            {
                lock (_lock)
                {
                    if (_transaction != null)
                    {
                        throw new DatabaseUnknownException(Result.Misuse, "A transaction is already running on this connection.");
                    }
                    _transaction = InnerConnection.BeginTransaction();
                    return new SQLiteTransaction(this, _transaction);
                }
            });
        }

        internal void EndTransaction(SqliteTransaction transaction, bool commit)
        {
            _run(() =>
            {
                lock (_lock)
                {
                    if (_transaction != transaction)
                    {
                        return 0;
                    }
                    _transaction = null;
                }
                if (commit)
                {
                    transaction.Commit();
                }
                else
                {
                    transaction.Rollback();
                    // Caches may hold rows written in the transaction.
                    TableChanges.Changed();
                }
                transaction.Dispose();
                return 0;
            });
        }

        public SQLiteZeroCopyCommand CreateZeroCopyCommand()
        {
            return new SQLiteZeroCopyCommand(this);
        }

        public void Close()
        {
            lock (_lock)
            {
                _transaction?.Dispose();
                _transaction = null;
                _connection?.Dispose();
                _connection = null;
            }
        }

        public void Dispose() => Close();

        private SqliteCommand _createCommand(string sql, object[] args)
        {
            var command = InnerConnection.CreateCommand();
            command.CommandText = NumberPlaceholders(sql);
            command.Transaction = _transaction;
            var position = 1;
            foreach (var arg in args ?? Array.Empty<object>())
            {
                command.Parameters.Add(new SqliteParameter { ParameterName = "?" + position, Value = SqlValues.ToSql(arg) });
                position++;
            }
            return command;
        }

        /// <summary>
        /// Numbers the positional placeholders (<c>?</c> becomes <c>?1</c>, <c>?2</c>, ...) outside
        /// quoted text, so that the arguments bind by position.
        /// </summary>
        public static string NumberPlaceholders(string sql)
        {
            var result = new System.Text.StringBuilder(sql.Length + 16);
            var number = 0;
            var quote = '\0';
            for (var i = 0; i < sql.Length; i++)
            {
                var c = sql[i];
                result.Append(c);
                if (quote != '\0')
                {
                    if (c == quote)
                    {
                        quote = '\0';
                    }
                }
                else if (c == '\'' || c == '"' || c == '`')
                {
                    quote = c;
                }
                else if (c == '?' && (i + 1 >= sql.Length || !char.IsDigit(sql[i + 1])))
                {
                    result.Append(++number);
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// Runs one database call under the connection's lock and turns SQLite's failures into
        /// the framework's database exceptions.
        /// </summary>
        private T _run<T>(Func<T> func)
        {
            try
            {
                lock (_lock)
                {
                    return func();
                }
            }
            catch (SqliteException ex)
            {
                throw Translate(ex);
            }
            catch (ObjectDisposedException ex)
            {
                throw new DatabaseNeedsReconnectException(Result.Misuse, ex.Message, ex);
            }
        }

        public static DatabaseBaseException Translate(SqliteException ex)
        {
            var result = (Result)(ex.SqliteErrorCode & 0xFF);
            switch (result)
            {
                case Result.Busy:
                case Result.Locked:
                    return new DatabaseBusyException(result, ex.Message, ex);
                case Result.Corrupt:
                case Result.NonDBFile:
                    return new DatabaseCorruptedException(result, ex.Message, ex);
                case Result.Error when ex.Message.Contains("no such table") || ex.Message.Contains("no such column") || ex.Message.Contains("has no column named"):
                case Result.SchemaChngd:
                    return new DatabaseSchemaException(result, ex.Message, ex);
                default:
                    return new DatabaseUnknownException(result, ex.Message, ex);
            }
        }
    }

    /// <summary>
    /// A running transaction of a <see cref="SQLiteConnection"/>.
    /// </summary>
    public sealed class SQLiteTransaction : IDisposable
    {
        private readonly SQLiteConnection _connection;
        private SqliteTransaction _transaction;

        internal SQLiteTransaction(SQLiteConnection connection, SqliteTransaction transaction)
        {
            _connection = connection;
            _transaction = transaction;
        }

        public void Commit() => _end(true);

        public void Rollback() => _end(false);

        public void Dispose() => _end(false);

        private void _end(bool commit)
        {
            var transaction = Interlocked.Exchange(ref _transaction, null);
            if (transaction != null)
            {
                _connection.EndTransaction(transaction, commit);
            }
        }
    }
}
