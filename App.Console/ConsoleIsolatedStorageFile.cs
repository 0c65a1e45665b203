using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace ALVITIA.PlatformConsole
{
    /// <summary>
    /// Xamarin.Forms' application store on the console platform: a folder; paths are relative to it.
    /// </summary>
    public class ConsoleIsolatedStorageFile : IIsolatedStorageFile
    {
        private readonly string _root;

        public ConsoleIsolatedStorageFile(string root)
        {
            _root = root;
            Directory.CreateDirectory(root);
        }

        private string _full(string path) => Path.Combine(_root, path.TrimStart('/', '\\'));

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(_full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(_full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(_full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(_full(path)), TimeSpan.Zero));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(_full(path), mode, access, share));
    }
}
