/*
 * Gives callers a retrying front over one SQLite connection per database path, and that connection
 * is shared by the whole process through a static dictionary. Each public operation fetches the
 * shared connection, runs its call and passes any exception to HandleException. On first use the
 * connection is created, and its schema is updated before it is marked ready. A handled exception
 * leads to another attempt, possibly after the connection was closed or a corrupted database
 * deleted. One static lock covers creating, closing and clearing connections, so instances with
 * the same path share and reset the same underlying connection. Synchronous methods block on the
 * asynchronous connection setup.
 */
using ALVITIA.DatabaseQueries;
using ALVITIA.SQLite;
using SQLite.Net;
using SQLite.Net.Interop;
using System;
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.Threading.Tasks;

namespace ALVITIA.Framework
{
    public sealed class DatabaseConnection : IDatabaseConnection
    {
        /// <summary>
        /// Service container. The DatabaseService and ISQLiteService used for connecting, schema
        /// updates, deletion and replacement are all looked up from it when needed.
        /// </summary>
        private readonly Wrapper _wrapper;
        private readonly string _path;

        public DatabaseConnection(Wrapper wrapper, string path)
        {
            _wrapper = wrapper;
            // The path is the key into the static connection table, so it must be non-null.
            // Instances built with equal paths share one internal connection.
            _path = path ?? throw new ArgumentNullException(nameof(path));
        }

        public Wrapper Wrapper => _wrapper;


        /// <summary>
        /// Process-wide map from database path to its connection entry. Entries are added only
        /// under _lock_connecting. They are removed one at a time on close, or all at once by
        /// ClearConnections.
        /// </summary>
        static readonly ConcurrentDictionary<string, LockedInternalConnectionEntry> _connections = new ConcurrentDictionary<string, LockedInternalConnectionEntry>();
        /// <summary>
        /// Guards creating, closing and clearing entries. Two threads therefore cannot open two
        /// connections for the same path, and a close cannot interleave with a creation.
        /// </summary>
        static readonly object _lock_connecting = new object();

        /// <summary>
        /// True only when an entry exists for this path and its schema update has finished. A
        /// connection still being set up counts as not connected. This never creates a connection.
        /// </summary>
        public bool IsConnected()
        {
            if (_connections.TryGetValue(_path, out var connection_entry))
            {
                return connection_entry.IsReady();
            }
            return false;
        }

        /// <summary>
        /// Drops the entries for every path, not just this one, without closing them. Callers close
        /// their own connection first, and every instance then reconnects on its next call.
        /// </summary>
        private static void ClearConnections()
        {
            Log.Debug("clearing all connections...");
            lock (_lock_connecting)
            {
                _connections.Clear();
            }
            Log.Debug("cleared all connections...");
        }

        private void _closeInternalConnection()
        {
            Log.Debug("locking for closing connection...");
            lock (_lock_connecting)
            {
                Log.Debug("locked for closing connection...");
                // Because the entry is removed under the lock, a concurrent creator either sees
                // the old entry before removal or makes a fresh one afterwards.
                if (_connections.TryRemove(_path, out var connection_entry))
                {
                    Log.Debug("connection is closing... path = " + _path);
                    // The possibly-unready accessor closes a connection that is still updating its
                    // schema, instead of waiting for it to become ready.
                    connection_entry.GetPossiblyUnreadyInternalConnection().Close();
                    Log.Debug("connection has been closed. path = " + _path);
                }
                Log.Debug("unlocking for closing connection...");
            }
            Log.Debug("unlocked for closing connection...");
        }

        /// <summary>
        /// Synchronous wrapper used by the non-async operations. Task.Run starts the async work on
        /// the thread pool, so its awaits do not resume on the caller's synchronization context
        /// while the caller blocks on GetResult.
        /// </summary>
        private LockedInternalConnection? _getInternalConnection()
        {
            if(_connections.TryGetValue(_path, out var connection_entry))
            {
                return (Task.Run(connection_entry.GetReadyInternalConnectionAsync)).GetAwaiter().GetResult();
            } else
            {
                return (Task.Run(_makeInternalConnectionAsync)).GetAwaiter().GetResult();
            }
        }
        
        /// <summary>
        /// Lock-free fast path: an existing entry is returned through its ready accessor, and only
        /// a missing entry leads into _makeInternalConnectionAsync.
        /// </summary>
        private Task<LockedInternalConnection?> _getInternalConnectionAsync()
        {
            if (_connections.TryGetValue(_path, out var connection_entry))
            {
                return connection_entry.GetReadyInternalConnectionAsync();
            } else
            {
                return _makeInternalConnectionAsync();
            }
        }
       
        /// <summary>
        /// Double-checked creation. The dictionary is checked once without the lock and again
        /// inside it, because another thread may have registered the path in between. Await is not
        /// allowed inside a lock, so the lock only chooses which function to run, and the awaiting
        /// happens after the lock is released.
        /// </summary>
        private async Task<LockedInternalConnection?> _makeInternalConnectionAsync()
        {
            Log.Information("make internal connection: " + Environment.StackTrace);
            if (_connections.TryGetValue(_path, out var connection_entry))
            {
                return await connection_entry.GetReadyInternalConnectionAsync();
            }
            Log.Debug("figure out whether there is a need to estabilish a new database connection: path = " + _path);
            Log.Debug("locking...");
            Func<Task<LockedInternalConnection?>> connection_func_async;
            lock (_lock_connecting)
            {
                Log.Debug("locked...");
                if (_connections.TryGetValue(_path, out connection_entry))
                {
                    Log.Debug("connection already exists (inside lock): path = " + _path);
                    connection_func_async = () => connection_entry.GetReadyInternalConnectionAsync();

                }
                else
                {
                    Log.Information("connect... path = " + _path);
                    var connection = Database.Of(_wrapper).CreateInternalConnection(_path);
                    if (connection != null)
                    {
                        Log.Information("connected!");
                        // The entry is stored before the schema update runs. Callers arriving
                        // during the update therefore find it and go through
                        // GetReadyInternalConnectionAsync instead of opening a second connection.
                        connection_entry = new LockedInternalConnectionEntry(connection);
                        _connections[_path] = connection_entry;
                        connection_func_async = async () =>
                        {
                            // The schema update runs outside the lock. SetReady is reached only
                            // after it completes, and that ready state is what IsConnected
                            // reports.
                            await Database.Of(_wrapper).UpdateTablesAsync(connection);
                            Log.Information("successfully updated schema. " + Environment.StackTrace);
                            connection_entry.SetReady();

                            return connection;
                        };
                    } else
                    {
                        Log.Fatal("failed to connect!");
                        // A failed connect yields null, and every public operation turns that null
                        // into a DatabaseUnknownException.
                        connection_func_async = () =>
                        {
                            return Task.FromResult<LockedInternalConnection?>(null);
                        };
                    }
                }
            }
            return await connection_func_async();
        }


        /// <summary>
        /// Serves as the exception filter of every retry loop: true swallows the exception and lets
        /// the loop try again, while false lets it propagate unchanged. Schema errors are only
        /// logged and retried on the same connection. Reconnect errors close the connection, so the
        /// next attempt creates a new one. Corruption first deletes the database and clears all
        /// entries.
        /// </summary>
        public bool HandleException(Exception ex)
        {
            if (ex is DatabaseSchemaException se)
            {
                Log.Warning(ex);
                return true;
            } else if (ex is DatabaseNeedsReconnectException)
            {
                Log.Warning(ex);
                _closeInternalConnection();
                return true;
            } else if (ex is DatabaseCorruptedException dce)
            {
                OnDatabaseCorrupted(dce);
                return true;
            }
            return false;
        }

        /// <summary>
        /// No retry here. The query object keeps the connection object it was created with, even if
        /// that path's entry is later closed and replaced.
        /// </summary>
        public DatabaseQuery<T> GetTableQuery<T>() where T : class
        {
            var internal_connection = _getInternalConnection() ?? throw new DatabaseUnknownException(Result.OK, "internal database connection is null");
            return new DatabaseQuery<T>(_wrapper, internal_connection);
        }

        /// <summary>
        /// Retry pattern shared by the data operations below. attempts_left runs 3, 2, 1, 0, which
        /// gives up to four tries. The connection is fetched anew each time, so a close done by
        /// HandleException is followed by a fresh connection. A null connection throws outside the
        /// try and is not retried. After four handled failures the method returns 0.
        /// </summary>
        public int Execute(string query, params object[] args)
        {
            var attempts_left = 3;
            while (attempts_left >= 0)
            {
                var internal_connection = _getInternalConnection() ?? throw new DatabaseUnknownException(Result.OK, "internal database connection is null");
                try
                {
                    return internal_connection.Execute(query, args);
                } catch (Exception ex)
                    when (HandleException(ex))
                {
                }
                attempts_left--;
            }
            return 0;
        }

        /// <summary>
        /// Same four-attempt loop as Execute, awaiting both the connection and the statement.
        /// Returns 0 after four handled failures.
        /// </summary>
        public async Task<int> ExecuteAsync(string query, params object[] args)
        {
            var attempts_left = 3;
            while (attempts_left >= 0)
            {
                var internal_connection = await _getInternalConnectionAsync() ?? throw new DatabaseUnknownException(Result.OK, "internal database connection is null");
                try
                {
                    return await internal_connection.ExecuteAsync(query, args);
                }
                catch (Exception ex) when (HandleException(ex))
                {
                }
                attempts_left--;
            }
            return 0;
        }

        /// <summary>
        /// After four handled failures this returns null despite the non-nullable return type, so
        /// callers get null rather than an exception.
        /// </summary>
        public SQLiteZeroCopyCommand CreateZeroCopyCommand()
        {
            var attempts_left = 3;
            while (attempts_left >= 0)
            {
                var internal_connection = _getInternalConnection() ?? throw new DatabaseUnknownException(Result.OK, "internal database connection is null");
                try
                {
                    return internal_connection.CreateZeroCopyCommand();
                }
                catch (Exception ex) when (HandleException(ex))
                {
                }
                attempts_left--;
            }
            return null!;
        }

        /// <summary>
        /// Only the connection fetch is awaited here. The command itself is created synchronously,
        /// under the same retry rules.
        /// </summary>
        public async Task<SQLiteZeroCopyCommand> CreateZeroCopyCommandAsync()
        {
            var attempts_left = 3;
            while (attempts_left >= 0)
            {
                var internal_connection = await _getInternalConnectionAsync() ?? throw new DatabaseUnknownException(Result.OK, "internal database connection is null");
                try
                {
                    return internal_connection.CreateZeroCopyCommand();
                }
                catch (Exception ex) when (HandleException(ex))
                {
                }
                attempts_left--;
            }
            return null!;
        }

        /// <summary>
        /// Four attempts. If every attempt ends in a handled exception, the result is an empty
        /// array rather than an exception, and callers cannot tell it apart from a query that
        /// matched no rows.
        /// </summary>
        public ImmutableArray<T> Query<T>(string query, params object[] args) where T : class
        {
            var attempts_left = 3;
            while (attempts_left >= 0)
            {
                var internal_connection = _getInternalConnection() ?? throw new DatabaseUnknownException(Result.OK, "internal database connection is null");
                try
                {
                    return internal_connection.Query<T>(query, args);
                }
                catch (Exception ex) when (HandleException(ex))
                {
                }
                attempts_left--;
            }
            return ImmutableArray<T>.Empty;
        }

        /// <summary>
        /// Async twin of Query, which likewise returns an empty array once the retries are used up.
        /// </summary>
        public async Task<ImmutableArray<T>> QueryAsync<T>(string query, params object[] args) where T : class
        {
            var attempts_left = 3;
            while (attempts_left >= 0)
            {
                var internal_connection = await _getInternalConnectionAsync() ?? throw new DatabaseUnknownException(Result.OK, "internal database connection is null");
                try
                {
                    return await internal_connection.QueryAsync<T>(query, args);
                }
                catch (Exception ex) when (HandleException(ex))
                {
                }
                attempts_left--;
            }
            return ImmutableArray<T>.Empty;
        }

        /// <summary>
        /// Returns the underlying insert's result, or 0 after four handled failures.
        /// </summary>
        public int Insert(object obj, Type objType)
        {
            var attempts_left = 3;
            while (attempts_left >= 0)
            {
                var internal_connection = _getInternalConnection() ?? throw new DatabaseUnknownException(Result.OK, "internal database connection is null");
                try
                {
                    return internal_connection.Insert(obj, objType);
                }
                catch (Exception ex) when (HandleException(ex))
                {
                }
                attempts_left--;
            }
            return 0;
        }

        /// <summary>
        /// Async twin of Insert, under the same four-attempt rule and with the same 0 fallback.
        /// </summary>
        public async Task<int> InsertAsync(object obj, Type objType)
        {
            var attempts_left = 3;
            while (attempts_left >= 0)
            {
                var internal_connection = await _getInternalConnectionAsync() ?? throw new DatabaseUnknownException(Result.OK, "internal database connection is null");
                try
                {
                    return await internal_connection.InsertAsync(obj, objType);
                }
                catch (Exception ex) when (HandleException(ex))
                {
                }
                attempts_left--;
            }
            return 0;
        }

        /// <summary>
        /// Same retry rules as Insert, with 0 returned after four handled failures.
        /// </summary>
        public int InsertOrReplace(object obj, Type objType)
        {
            var attempts_left = 3;
            while (attempts_left >= 0)
            {
                var internal_connection = _getInternalConnection() ?? throw new DatabaseUnknownException(Result.OK, "internal database connection is null");
                try
                {
                    return internal_connection.InsertOrReplace(obj, objType);
                }
                catch (Exception ex) when (HandleException(ex))
                {
                }
                attempts_left--;
            }
            return 0;
        }

        public async Task<int> InsertOrReplaceAsync(object obj, Type objType)
        {
            var attempts_left = 3;
            while (attempts_left >= 0)
            {
                var internal_connection = await _getInternalConnectionAsync() ?? throw new DatabaseUnknownException(Result.OK, "internal database connection is null");
                try
                {
                    return await internal_connection.InsertOrReplaceAsync(obj, objType);
                }
                catch (Exception ex) when (HandleException(ex))
                {
                }
                attempts_left--;
            }
            return 0;
        }

        /// <summary>
        /// The primary key is passed unchanged to the typed delete for table T. Returns 0 after
        /// four handled failures.
        /// </summary>
        public int Delete<T>(object primaryKey)
        {
            var attempts_left = 3;
            while (attempts_left >= 0)
            {
                var internal_connection = _getInternalConnection() ?? throw new DatabaseUnknownException(Result.OK, "internal database connection is null");
                try
                {
                    return internal_connection.Delete<T>(primaryKey);
                }
                catch (Exception ex) when (HandleException(ex))
                {
                }
                attempts_left--;
            }
            return 0;
        }

        public async Task<int> DeleteAsync<T>(object primaryKey)
        {
            var attempts_left = 3;
            while (attempts_left >= 0)
            {
                var internal_connection = await _getInternalConnectionAsync() ?? throw new DatabaseUnknownException(Result.OK, "internal database connection is null");
                try
                {
                    return await internal_connection.DeleteAsync<T>(primaryKey);
                }
                catch (Exception ex) when (HandleException(ex))
                {
                }
                attempts_left--;
            }
            return 0;
        }

        /// <summary>
        /// Returns default(T) after four handled failures, for example 0 for int or null for
        /// string. A caller cannot tell this apart from a real scalar with that value.
        /// </summary>
        public T ExecuteScalar<T>(string query, params object[] args)
        {
            var attempts_left = 3;
            while (attempts_left >= 0)
            {
                var internal_connection = _getInternalConnection() ?? throw new DatabaseUnknownException(Result.OK, "internal database connection is null");
                try
                {
                    return internal_connection.ExecuteScalar<T>(query, args);
                }
                catch (Exception ex) when (HandleException(ex))
                {
                }
                attempts_left--;
            }
            return default!;
        }

        /// <summary>
        /// Async twin of ExecuteScalar, which also falls back to default(T).
        /// </summary>
        public async Task<T> ExecuteScalarAsync<T>(string query, params object[] args)
        {
            var attempts_left = 3;
            while (attempts_left >= 0)
            {
                var internal_connection = await _getInternalConnectionAsync() ?? throw new DatabaseUnknownException(Result.OK, "internal database connection is null");
                try
                {
                    return await internal_connection.ExecuteScalarAsync<T>(query, args);
                }
                catch (Exception ex) when (HandleException(ex))
                {
                }
                attempts_left--;
            }
            return default!;
        }

        /// <summary>
        /// Same four-attempt loop, returning 0 when every attempt ends in a handled exception.
        /// </summary>
        public int Update(object obj, Type objType)
        {
            var attempts_left = 3;
            while (attempts_left >= 0)
            {
                var internal_connection = _getInternalConnection() ?? throw new DatabaseUnknownException(Result.OK, "internal database connection is null");
                try
                {
                    return internal_connection.Update(obj, objType);
                }
                catch (Exception ex) when (HandleException(ex))
                {
                }
                attempts_left--;
            }
            return 0;
        }

        /// <summary>
        /// Async twin of Update, with the same 0 fallback.
        /// </summary>
        public async Task<int> UpdateAsync(object obj, Type objType)
        {
            var attempts_left = 3;
            while (attempts_left >= 0)
            {
                var internal_connection = await _getInternalConnectionAsync() ?? throw new DatabaseUnknownException(Result.OK, "internal database connection is null");
                try
                {
                    return await internal_connection.UpdateAsync(obj, objType);
                }
                catch (Exception ex) when (HandleException(ex))
                {
                }
                attempts_left--;
            }
            return 0;
        }


        /// <summary>
        /// Transactions are not retried and do not go through HandleException, so a reconnect or
        /// corruption exception inside the action reaches the caller. An exception from the action
        /// is logged inside the transaction lambda and again outside it, then rethrown by throw
        /// with its original stack.
        /// </summary>
        public void RunInTransaction(Action action)
        {
            var internal_connection = _getInternalConnection() ?? throw new DatabaseUnknownException(Result.OK, "internal database connection is null");
            try
            {
                internal_connection.RunInTransaction(() =>
                {
                    try
                    {
                        action();
                    } catch (Exception ex)
                    {
                        Log.Fatal(ex);
                        throw;
                    }
                });
            }
            catch (Exception ex)
            {
                Log.Fatal(ex);
                throw;
            }
        }

        /// <summary>
        /// Same structure as RunInTransaction, awaiting the action inside the underlying async
        /// transaction.
        /// </summary>
        public async Task RunInTransactionAsync(Func<Task> action)
        {
            var internal_connection = await _getInternalConnectionAsync() ?? throw new DatabaseUnknownException(Result.OK, "internal database connection is null");
            try
            {
                await internal_connection.RunInTransactionAsync(async () =>
                {
                    try
                    {
                        await action();
                    }
                    catch (Exception ex)
                    {
                        Log.Fatal(ex);
                        throw;
                    }
                });
            }
            catch (Exception ex)
            {
                Log.Fatal(ex);
                throw;
            }
        }
        /// <summary>
        /// Hands out a transaction object from the current connection, with no retry. A failure
        /// while starting it is logged and rethrown.
        /// </summary>
        public global::ALVITIA.Standard.ITransaction UseTransaction()
        {
            var internal_connection = _getInternalConnection() ?? throw new DatabaseUnknownException(Result.OK, "internal database connection is null");
            try
            {
                return internal_connection.UseTransaction();
            } catch (Exception ex)
            {
                Log.Fatal(ex);
                throw;
            }
        }

        /// <summary>
        /// Closes and forgets only this path's connection. The next operation reopens it and runs
        /// the schema update again.
        /// </summary>
        public void Close()
        {
            _closeInternalConnection();
        }

        /// <summary>
        /// Opens the connection as a side effect if none exists, including the schema update, and
        /// reports whether one could be obtained.
        /// </summary>
        public bool CanOpen()
        {
            var connection = _getInternalConnection();
            return connection != null;
        }


        /// <summary>
        /// Deletes all rows of the table mapped from table_type, then resets and refills its cache
        /// through TableCacheService. Any exception, including one Execute rethrows after its own
        /// retries, is logged and turns into false instead of propagating.
        /// </summary>
        public bool ResetTable(Type table_type)
        {
            var success = false;
            try
            {
                var table_name = DatabaseSchema.Tables.GetTableName(table_type);
                Log.Information("Reset Table: {0}", table_name);
                Execute($@"DELETE FROM ""{table_name}""");

                TableCacheService.ResetCache(this, (DatabaseSchema.TableType)table_type);
                TableCacheService.UpdateCache(this, (DatabaseSchema.TableType)table_type);
                // The count is only logged as a check after the refill. Its value does not affect
                // the result.
                var count = ExecuteScalar<string>($@"SELECT COUNT(*) FROM ""{table_name}"" ORDER BY stime DESC LIMIT 1");
                Log.Information("count: {0}", count);
                success = true;
            } catch (Exception ex)
            {
                Log.Error(ex);
            }
            Log.Information("Reset Table: success: {0}", success);
            return success;
        }

        /// <summary>
        /// Called by HandleException on corruption. The order matters: this path's connection is
        /// closed before the file is deleted, and then every entry is dropped so all instances
        /// reconnect on their next call. If ISQLiteService is missing, nothing is closed or
        /// deleted. A failed delete is only logged, and the entries are cleared anyway.
        /// </summary>
        public void OnDatabaseCorrupted(DatabaseBaseException ex)
        {
            Log.Fatal($@"Database is corrupted. I will have to delete it. The exception was: {ex}");
            Log.Mail($@"Database is corrupted. I will have to delete it. The exception was: {ex}");

            var database_service = _wrapper.Get<ISQLiteService>();
            if (database_service == null)
            {
                Log.Fatal("Database Implementation is not available? bug?");
                return;
            }

            Close();
            var deleted_successfully = database_service.DeleteDatabase(_path);
            if (!deleted_successfully)
            {
                Log.Fatal("Database could not be deleted? bug?");
            }
            ClearConnections();
            Log.Fatal("Database connections cleared.");
        }

        /// <summary>
        /// Swaps the database file at this path for the file at full_path_replacement. All
        /// connections are closed and cleared before the swap, so none keeps using the old file.
        /// Afterwards CanOpen reconnects, which runs the schema update against the new file.
        /// Failures at either step are only logged, and the caller gets no result.
        /// </summary>
        public void ReplaceDatabase(string full_path_replacement)
        {
            var path = this._path;
            if (path == null)
            {
                Log.Fatal("Database path is null? bug?");
                return;
            }
            var database_service = _wrapper.Get<ISQLiteService>();
            if (database_service == null)
            {
                Log.Fatal("Database Implementation is not available? bug?");
                return;
            }
            Close();
            ClearConnections();
            var replacing_success = database_service.ReplaceDatabase(path, full_path_replacement);
            if (!replacing_success)
            {
                Log.Fatal("[SETUP] Database download failed: [step 1]: replacing failed :(");
                return;
            }
            Log.Information("Before connection to new database.");
            ClearConnections(); // maybe redundant.
            // Done before CanOpen, whose new connection runs UpdateTablesAsync on the replaced
            // file.
            Database.Of(_wrapper).ClearMigration();

            if (CanOpen())
            {
                Log.Information("After connection to new database.");
                Log.Information("Die App hat eine vorgefertigte Datenbank erfolgreich heruntergeladen und verschlüsselt.");
                Log.Mail("[SETUP] Database Download: " + Platform.ApplicationDetails.AppNameShort + " " + Platform.MSBuild.AppVersionName + " " + _wrapper.GetUserDescriptionForLogging());
                return;
            }
            // reconnecting did not work :(
            Log.Fatal("[SETUP] Database download failed: [step 2]: reconnecting failed, after the replacing apparently succeeded??");
        }
    }
}
