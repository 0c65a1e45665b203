using System.IO;

namespace ALVITIA.Framework
{
    /// <summary>
    /// What the server can order a blocked or lost device to wipe (download-stream commands
    /// "delete-database", "delete-files", "reset-config").
    /// </summary>
    public static class BlockedHelper
    {
        /// <summary>
        /// Asks the servers (action "auth", with the device user's login) whether the device user
        /// now has the role "blocked"; if a reachable server says so, the database, the files and
        /// the settings are deleted. Without a device user or without any reachable server nothing
        /// happens.
        /// </summary>
        public static void CheckBlocked(IWindowContext window_context)
        {
            var wrapper = window_context.Wrapper;
            if (wrapper.AuthenticationDetails?.DeviceUser == null)
                return;
            var response = wrapper.Get<OnlineAuthenticationService>().TryAuthenticateOnlineAsync().GetAwaiter().GetResult();
            if (!response.servers_reachable_atleast_one)
                return;
            var blocked = response.GetUserObjects().Any(u => string.Equals(u?.user_role, "blocked", StringComparison.OrdinalIgnoreCase))
                || response.GetStandardUserObjects().Any(u => u != null && u.HasRole("blocked"));
            Log.Information($"blocked: check: {(blocked ? "blocked" : "not blocked")}");
            if (blocked)
            {
                DeleteDatabase(wrapper);
                DeleteFiles(wrapper);
                DeleteConfig(wrapper);
            }
        }

        /// <summary>
        /// Closes the app's database and deletes its file (with SQLite's journal files).
        /// </summary>
        public static void DeleteDatabase(Wrapper wrapper)
        {
            var database = Database.Of(wrapper);
            var path = database.GetDatabasePath();
            database.GetPersistentConnection().Close();
            foreach (var file in new[] { path, path + "-journal", path + "-wal", path + "-shm" })
            {
                _tryDelete(() => File.Delete(file), file);
            }
            Log.Important($"blocked: database deleted: {path}");
        }

        /// <summary>
        /// Deletes the app's files on the external storage (photos, queues, resources).
        /// </summary>
        public static void DeleteFiles(Wrapper wrapper)
        {
            var directory = wrapper.Get<IStoragePathService>().GetExternalAppDirectory();
            if (Directory.Exists(directory))
            {
                foreach (var sub_directory in Directory.GetDirectories(directory))
                    _tryDelete(() => Directory.Delete(sub_directory, true), sub_directory);
                foreach (var file in Directory.GetFiles(directory))
                    _tryDelete(() => File.Delete(file), file);
            }
            Log.Important($"blocked: files deleted: {directory}");
        }

        /// <summary>
        /// Deletes the app's stored settings; the app starts with its defaults next time.
        /// </summary>
        public static void DeleteConfig(Wrapper wrapper)
        {
            var path = Path.Combine(wrapper.Get<IStoragePathService>().GetInternalAppDirectory(), "settings.json");
            _tryDelete(() => File.Delete(path), path);
            Log.Important($"blocked: settings deleted: {path}");
        }

        private static void _tryDelete(Action delete, string path)
        {
            try
            {
                delete();
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                Log.Error($"blocked: could not delete {path}: {ex.Message}");
            }
        }
    }
}
