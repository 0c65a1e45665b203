using System;
using System.Collections.Immutable;
using System.Threading.Tasks;
using ALVITIA.SQLite;

namespace ALVITIA.Framework
{
    /// <summary>
    /// The open SQLite connection behind a <see cref="DatabaseConnection"/>. The SQLite
    /// connection serializes its calls under its own lock; the async forms run the same calls on
    /// the thread pool.
    /// </summary>
    public sealed class LockedInternalConnection : IQueryConnection
    {
        private readonly SQLiteConnection _connection;

        public LockedInternalConnection(SQLiteConnection connection)
        {
            _connection = connection ?? throw new ArgumentNullException(nameof(connection));
        }

        public SQLiteConnection Connection => _connection;

        public int Execute(string query, params object[] args) => _connection.Execute(query, args);

        public Task<int> ExecuteAsync(string query, params object[] args) => Task.Run(() => _connection.Execute(query, args));

        public T ExecuteScalar<T>(string query, params object[] args) => _connection.ExecuteScalar<T>(query, args);

        public Task<T> ExecuteScalarAsync<T>(string query, params object[] args) => Task.Run(() => _connection.ExecuteScalar<T>(query, args));

        public ImmutableArray<T> Query<T>(string query, params object[] args) => _connection.Query<T>(query, args);

        public Task<ImmutableArray<T>> QueryAsync<T>(string query, params object[] args) where T : class => Task.Run(() => _connection.Query<T>(query, args));

        public int Insert(object obj, Type objType) => _connection.Insert(obj, objType);

        public Task<int> InsertAsync(object obj, Type objType) => Task.Run(() => _connection.Insert(obj, objType));

        public int InsertOrReplace(object obj, Type objType) => _connection.InsertOrReplace(obj, objType);

        public Task<int> InsertOrReplaceAsync(object obj, Type objType) => Task.Run(() => _connection.InsertOrReplace(obj, objType));

        public int Update(object obj, Type objType) => _connection.Update(obj, objType);

        public Task<int> UpdateAsync(object obj, Type objType) => Task.Run(() => _connection.Update(obj, objType));

        public int Delete<T>(object primaryKey) => _connection.Delete<T>(primaryKey);

        public Task<int> DeleteAsync<T>(object primaryKey) => Task.Run(() => _connection.Delete<T>(primaryKey));

        public SQLiteZeroCopyCommand CreateZeroCopyCommand() => _connection.CreateZeroCopyCommand();

        public void RunInTransaction(Action action) => _connection.RunInTransaction(action);

        /// <summary>
        /// Commits when the action completes and rolls back when it throws.
        /// </summary>
        public async Task RunInTransactionAsync(Func<Task> action)
        {
            using (var transaction = _connection.UseTransaction())
            {
                await action();
                transaction.Commit();
            }
        }

        public ITransaction UseTransaction() => new Transaction(_connection.UseTransaction());

        public void Close() => _connection.Close();

        private sealed class Transaction : ITransaction
        {
            private readonly SQLiteTransaction _transaction;

            public Transaction(SQLiteTransaction transaction)
            {
                _transaction = transaction;
            }

            public void Commit() => _transaction.Commit();

            public void Rollback() => _transaction.Rollback();

            public void Dispose() => _transaction.Dispose();
        }
    }
}
