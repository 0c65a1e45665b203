/*
 * Maps the file table to FileModel. The base Table gets the table name and model type, and each
 * column is then added with its CLR type.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Models;

namespace ALVITIA.Models
{
	public sealed class FileTable : ALVITIA.DatabaseSchema.Table
	{
		public FileTable() : base("file", typeof(FileModel))
		{
			AddMapping("_local_file_path_by_guid", typeof(string));
			AddMapping("_local_file_path_queued", typeof(string));
			// Only file_base, file_group, file_param_1 and file_param_3 pass true as a third
			// argument; the rest use the two-argument form.
			AddMapping("file_base", typeof(string), true);
			AddMapping("file_comment", typeof(string));
			AddMapping("file_group", typeof(string), true);
			AddMapping("file_mime", typeof(string));
			AddMapping("file_name", typeof(string));
			AddMapping("file_param_1", typeof(string), true);
			AddMapping("file_param_2", typeof(string));
			AddMapping("file_param_3", typeof(long?), true);
			AddMapping("file_param_4", typeof(long?));
			AddMapping("file_size", typeof(long?));
			AddMapping("file_suffix", typeof(string));
			AddMapping("local_file_path", typeof(string));
			AddMapping("user_id", typeof(ALVITIA.Standard.RowIdentifier));
		}
	}
}
