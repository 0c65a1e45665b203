using System.IO;

namespace ALVITIA.Standard
{
    /// <summary>
    /// Directories from the platform's setters; unset, the internal base is the user's local
    /// application data folder and the external base the user's documents folder.
    /// </summary>
    public class StoragePathService : BaseService, IStoragePathService
    {
        private string _internal_base;
        private Func<string> _external_base;
        private Func<string[]> _sdcard_bases = () => Array.Empty<string>();
        private bool _has_custom_directories;

        public void SetInternalBaseDirectory(string directory) => _internal_base = directory;
        public void SetExternalBaseDirectory(string directory) => _external_base = () => directory;
        public void SetExternalBaseDirectory(Func<string> directory_func) => _external_base = directory_func;
        public void SetPossibleSdcardBaseDirectories(Func<string[]> directories_func) => _sdcard_bases = directories_func ?? (() => Array.Empty<string>());
        public void SetHasCustomDirectories(bool has_custom_directories) => _has_custom_directories = has_custom_directories;

        public string GetInternalBaseDirectory()
        {
            return _internal_base ?? Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
        }

        public string GetExternalBaseDirectory()
        {
            return _external_base?.Invoke() ?? Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create);
        }

        public string GetSdcardBaseDirectory()
        {
            return (_sdcard_bases() ?? Array.Empty<string>()).FirstOrDefault(Directory.Exists);
        }

        public string GetInternalAppDirectory() => _appDirectory(GetInternalBaseDirectory());
        public string GetExternalAppDirectory() => _appDirectory(GetExternalBaseDirectory());

        public string GetSdcardAppDirectory()
        {
            var sdcard = GetSdcardBaseDirectory();
            return sdcard != null ? _appDirectory(sdcard) : GetExternalAppDirectory();
        }

        private string _appDirectory(string base_directory)
        {
            var directory = _has_custom_directories ? base_directory : Path.Combine(base_directory, global::Platform.ApplicationDetails?.AppNameShort ?? "app");
            Directory.CreateDirectory(directory);
            return directory;
        }
    }
}
