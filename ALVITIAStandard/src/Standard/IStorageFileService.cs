using System.IO;

namespace ALVITIA.Standard
{
    /// <summary>
    /// File access the platform may redirect; the Try* methods log a failure and return false
    /// instead of throwing.
    /// </summary>
    public interface IStorageFileService : IService
    {
        bool Exists(string path);
        string ReadAllText(string path);
        void WriteAllText(string path, string text);
        void WriteAllBytes(string path, byte[] bytes);
        Stream OpenStream(string path, FileMode mode, FileAccess access);

        /// <summary>
        /// A new (or emptied) file to write.
        /// </summary>
        Stream OpenStream(string path) => OpenStream(path, FileMode.Create, FileAccess.ReadWrite);

        /// <summary>
        /// The file's size in bytes; 0 when there is no such file.
        /// </summary>
        long Size(string path) => Exists(path) ? new FileInfo(path).Length : 0;
        bool TryMove(string source, string destination);
        bool TryCopy(string source, string destination);
        bool TryDelete(string path);

        /// <summary>
        /// Marks a file to be left out of (or put back into) the device's cloud backup.
        /// </summary>
        void SetSkipBackupAttribute(string path, bool skip_backup);
    }
}
