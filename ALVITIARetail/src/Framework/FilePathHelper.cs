using System.IO;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;

namespace ALVITIA.Framework
{
    /// <summary>
    /// Where the files of a file table (files, shop assets) are kept on the device: one folder
    /// per table in the external app directory, each file named by its guid.
    /// </summary>
    public class FilePathHelper : BaseService
    {
        public string FullPath_Guid<TFileModel>(string guid)
        {
            if (string.IsNullOrEmpty(guid))
            {
                throw new ArgumentException("A file needs a guid for its path.", nameof(guid));
            }
            var table_name = Tables.GetTableName(typeof(TFileModel)) ?? typeof(TFileModel).Name;
            var directory = Path.Combine(_wrapper.Get<IStoragePathService>().GetExternalAppDirectory(), table_name + "-by-guid");
            // Guids are plain names; anything else is cut down to its file name.
            return Path.Combine(directory, Path.GetFileName(guid));
        }
    }
}
