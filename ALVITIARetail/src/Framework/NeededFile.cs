/*
 * Pairs a guid with the local path of its file and derives a marker path from it, so path "p" with
 * size 200 gives "p.size.200". The generic form gets the path from FilePathHelper, with the model
 * type as its type argument.
 */
namespace ALVITIA.Framework {
    public class NeededFile {
        protected readonly string _guid;
        protected readonly string _file_path;

        public string guid => _guid;
        public string file_path => _file_path;
        public string thumbsize_path(int thumb_size) => _file_path + ".size." + thumb_size;

        public NeededFile(string guid, string file_path){
            _guid = guid;
            _file_path = file_path;
        }
    }

    public class NeededFile<TFileTable> : NeededFile {
        public NeededFile(FilePathHelper filepathhelper, string guid) : base(guid, filepathhelper.FullPath_Guid<TFileTable>(guid)){}
    }
}
