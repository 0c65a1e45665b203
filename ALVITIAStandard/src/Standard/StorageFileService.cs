using System.IO;
using ALVITIA.Logging;

namespace ALVITIA.Standard
{
    /// <summary>
    /// Files of the local file system. Writing creates the file's directory.
    /// </summary>
    public class StorageFileService : BaseService, IStorageFileService, IStorageDirectoryService
    {
        public virtual bool Exists(string path) => File.Exists(path);

        public virtual string ReadAllText(string path) => File.ReadAllText(path);

        public virtual void WriteAllText(string path, string text)
        {
            _ensureDirectory(path);
            File.WriteAllText(path, text);
        }

        public virtual void WriteAllBytes(string path, byte[] bytes)
        {
            _ensureDirectory(path);
            File.WriteAllBytes(path, bytes);
        }

        public virtual Stream OpenStream(string path, FileMode mode, FileAccess access)
        {
            if (access != FileAccess.Read)
                _ensureDirectory(path);
            return new FileStream(path, mode, access);
        }

        public virtual bool TryMove(string source, string destination)
        {
            try
            {
                _ensureDirectory(destination);
                File.Move(source, destination, overwrite: true);
                return true;
            }
            catch (Exception ex)
            {
                Log.Error($"Cannot move {source} to {destination}: {ex.Message}");
                return false;
            }
        }

        public virtual bool TryCopy(string source, string destination)
        {
            try
            {
                _ensureDirectory(destination);
                File.Copy(source, destination, overwrite: true);
                return true;
            }
            catch (Exception ex)
            {
                Log.Error($"Cannot copy {source} to {destination}: {ex.Message}");
                return false;
            }
        }

        public virtual bool TryDelete(string path)
        {
            try
            {
                File.Delete(path);
                return true;
            }
            catch (Exception ex)
            {
                Log.Error($"Cannot delete {path}: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// A local file system has no cloud backup to leave the file out of.
        /// </summary>
        public virtual void SetSkipBackupAttribute(string path, bool skip_backup)
        {
        }

        public virtual string[] ListFiles(string directory)
        {
            return Directory.Exists(directory) ? Directory.GetFiles(directory) : Array.Empty<string>();
        }

        private static void _ensureDirectory(string path)
        {
            var directory = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directory))
                Directory.CreateDirectory(directory);
        }
    }
}
