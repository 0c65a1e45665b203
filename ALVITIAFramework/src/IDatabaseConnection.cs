using System;
using System.Collections.Immutable;
using System.Threading.Tasks;
using ALVITIA.SQLite;

namespace ALVITIA.Framework
{
    /// <summary>
    /// The app's database as its services use it (<see cref="DatabaseConnection"/>): statements
    /// with positional arguments, rows written from models, transactions.
    /// </summary>
    public interface IDatabaseConnection
    {
        Wrapper Wrapper { get; }

        int Execute(string query, params object[] args);
        Task<int> ExecuteAsync(string query, params object[] args);
        T ExecuteScalar<T>(string query, params object[] args);
        Task<T> ExecuteScalarAsync<T>(string query, params object[] args);
        ImmutableArray<T> Query<T>(string query, params object[] args) where T : class;
        Task<ImmutableArray<T>> QueryAsync<T>(string query, params object[] args) where T : class;
        int Insert(object obj, Type objType);
        int InsertOrReplace(object obj, Type objType);
        int Update(object obj, Type objType);
        int Delete<T>(object primaryKey);
        SQLiteZeroCopyCommand CreateZeroCopyCommand();
        void RunInTransaction(Action action);
        Task RunInTransactionAsync(Func<Task> action);
        ALVITIA.Standard.ITransaction UseTransaction();
    }
}
