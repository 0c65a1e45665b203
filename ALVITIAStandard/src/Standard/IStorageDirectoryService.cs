namespace ALVITIA.Standard
{
    public interface IStorageDirectoryService : IService
    {
        /// <summary>
        /// The full paths of the files in the directory; none when it does not exist.
        /// </summary>
        string[] ListFiles(string directory);
    }
}
