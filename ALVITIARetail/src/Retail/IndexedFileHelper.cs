using System;
using System.Collections.Concurrent;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Models;
using ALVITIA.Standard;

namespace ALVITIA.Framework
{
    /// <summary>
    /// Images of the downloaded files (file and shop_asset rows), found by table and guid in the
    /// folders FilePathHelper names. Where no file is on the device the lookup mode decides: null
    /// or the empty image. Results are kept until ClearCache (after a sync).
    /// </summary>
    public sealed class IndexedFileHelper : BaseService
    {
        private readonly ConcurrentDictionary<(string table, string guid), string> _paths = new ConcurrentDictionary<(string, string), string>();

        public ImageResource GetImage(FileLookupMode mode, (TableType TableType, string GUID) key)
        {
            var path = string.IsNullOrEmpty(key.GUID) ? null : _paths.GetOrAdd((key.TableType.TableName, key.GUID), _ => _findFile(key.TableType, key.GUID));
            if (path != null)
            {
                return new FileImageResource(path);
            }
            return mode == FileLookupMode.DefaultEmptyImage ? AssetsSyvonex.IMAGE_EMPTY : null;
        }

        public ImageResource GetImage(FileLookupMode mode, (Type TableType, string GUID) key)
        {
            return GetImage(mode, ((TableType)key.TableType, key.GUID));
        }

        public void ClearCache()
        {
            _paths.Clear();
        }

        private string _findFile(TableType table, string guid)
        {
            var helper = _wrapper.Get<FilePathHelper>();
            var path = table.ModelType == typeof(ShopAssetModel)
                ? helper.FullPath_Guid<ShopAssetModel>(guid)
                : helper.FullPath_Guid<FileModel>(guid);
            return _wrapper.Get<IStorageFileService>().Exists(path) ? path : null;
        }
    }
}
