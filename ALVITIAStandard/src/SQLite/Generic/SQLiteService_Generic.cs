using ALVITIA.Logging;
using System.IO;
using Microsoft.Data.Sqlite;

namespace ALVITIA.SQLite.Generic
{
    /// <summary>
    /// SQLite on plain files through Microsoft.Data.Sqlite, for the platforms without their own
    /// (the Android head registers its cipher service instead).
    /// </summary>
    public class SQLiteService_Generic : BaseService, ISQLiteService
    {
        public SQLiteConnection Connect(Wrapper wrapper, string path)
        {
            var directory = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }
            return new SQLiteConnection(path, wrapper);
        }

        /// <summary>
        /// Deletes the file and its journal files; true when none of them is left.
        /// </summary>
        public bool DeleteDatabase(string path)
        {
            try
            {
                SqliteConnection.ClearAllPools();
                foreach (var file in _filesOf(path))
                {
                    if (File.Exists(file))
                    {
                        File.Delete(file);
                    }
                }
                return _filesOf(path).All(f => !File.Exists(f));
            }
            catch (IOException ex)
            {
                Log.Error(ex);
                return false;
            }
            catch (UnauthorizedAccessException ex)
            {
                Log.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Puts the replacement file in the place of the database; the replacement is moved.
        /// </summary>
        public bool ReplaceDatabase(string path, string full_path_replacement)
        {
            if (!File.Exists(full_path_replacement) || !DeleteDatabase(path))
            {
                return false;
            }
            try
            {
                File.Move(full_path_replacement, path);
                return true;
            }
            catch (IOException ex)
            {
                Log.Error(ex);
                return false;
            }
        }

        private static string[] _filesOf(string path) => new[] { path, path + "-journal", path + "-wal", path + "-shm" };
    }
}
