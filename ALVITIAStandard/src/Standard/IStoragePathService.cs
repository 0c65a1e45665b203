namespace ALVITIA.Standard
{
    /// <summary>
    /// Where the app keeps its files: the internal (private) base directory, the external one and
    /// an SD card if there is one; the app directories are the app's folder inside each.
    /// </summary>
    public interface IStoragePathService : IService
    {
        void SetInternalBaseDirectory(string directory);
        void SetExternalBaseDirectory(string directory);
        void SetExternalBaseDirectory(Func<string> directory_func);
        void SetPossibleSdcardBaseDirectories(Func<string[]> directories_func);

        /// <summary>
        /// True when the directories were given (e.g. on the command line): the app directories
        /// are then the base directories themselves.
        /// </summary>
        void SetHasCustomDirectories(bool has_custom_directories);

        string GetInternalBaseDirectory();
        string GetExternalBaseDirectory();

        /// <summary>
        /// The first existing SD card directory, or null.
        /// </summary>
        string GetSdcardBaseDirectory();

        string GetInternalAppDirectory();
        string GetExternalAppDirectory();

        /// <summary>
        /// The app directory on the SD card; the external one when there is no SD card.
        /// </summary>
        string GetSdcardAppDirectory();
    }
}
