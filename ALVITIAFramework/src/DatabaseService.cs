using System.Collections.Concurrent;
using System.IO;
using System.Threading.Tasks;
using ALVITIA.Framework;
using ALVITIA.SQLite;
using ALVITIA.Standard;

namespace ALVITIA.DatabaseSchema
{
    /// <summary>
    /// The app's local database: where its file is, opening connections to it through the
    /// platform's SQLite service, and bringing its tables up to the registered schema once per
    /// file and process. Lives beside <see cref="DatabaseConnection"/>, which it hands out.
    /// </summary>
    public class DatabaseService : BaseService
    {
        private static readonly ConcurrentDictionary<string, bool> _migrated_paths = new ConcurrentDictionary<string, bool>();

        public string GetDatabasePath(DatabaseOptions options = default)
        {
            var file_name = global::Platform.ApplicationDetails?.GetDatabaseFileName(_wrapper, options) ?? "database.sqlite";
            return Path.Combine(_wrapper.Get<IStoragePathService>().GetInternalAppDirectory(), file_name);
        }

        /// <summary>
        /// A connection to the app's database; connections to one file share one open SQLite
        /// connection.
        /// </summary>
        public DatabaseConnection GetPersistentConnection(DatabaseOptions options = default)
        {
            return new DatabaseConnection(_wrapper, GetDatabasePath(options));
        }

        public LockedInternalConnection CreateInternalConnection(string path)
        {
            return new LockedInternalConnection(_wrapper.Get<ISQLiteService>().Connect(_wrapper, path));
        }

        /// <summary>
        /// Creates the missing tables, columns and indexes and the cache tables; done once per
        /// database file until <see cref="ClearMigration"/>.
        /// </summary>
        public async Task UpdateTablesAsync(LockedInternalConnection connection)
        {
            var path = connection.Connection.DatabasePath;
            if (_migrated_paths.ContainsKey(path))
            {
                return;
            }
            await Task.Run(() => SchemaUpdater.UpdateTables(connection.Connection));
            await TableCacheService.CreateMetadataTableAsync(connection);
            _migrated_paths[path] = true;
        }

        /// <summary>
        /// Forgets which files are up to date, so the next connection updates its schema again
        /// (after the file was replaced).
        /// </summary>
        public void ClearMigration()
        {
            _migrated_paths.Clear();
        }

        /// <summary>
        /// Makes sure the app's database is open and its schema updated (after a login or a
        /// replaced file) without blocking the caller; a failing update is logged and shown.
        /// </summary>
        public void CheckMigration(ALVITIA.Forms.IWindowContext window_context)
        {
            if (_migrated_paths.ContainsKey(GetDatabasePath()))
            {
                return;
            }
            Tasks.Forget(Task.Run(async () =>
            {
                try
                {
                    await GetPersistentConnection().ExecuteScalarAsync<long>("SELECT 1");
                }
                catch (System.Exception ex)
                {
                    Log.Error(ex);
                    Dialogs.OpenMessageBox(window_context, ex);
                }
            }));
        }
    }
}
