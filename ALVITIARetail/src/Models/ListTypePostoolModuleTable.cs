/*
 * Declares the list_type_postool_module columns for ListTypePostoolModuleModel in alphabetical
 * order. The third argument is true only for the two identifier columns that the model marks
 * [Indexed].
 */
using ALVITIA.DatabaseSchema;

namespace ALVITIA.Models
{
	public sealed class ListTypePostoolModuleTable : Table
	{
		public ListTypePostoolModuleTable() : base("list_type_postool_module", typeof(ListTypePostoolModuleModel))
		{
			AddMapping("type_postool_module_amount", typeof(uint), false);
			AddMapping("type_postool_module_is_required", typeof(uint), false);
			AddMapping("type_postool_module_order", typeof(int), false);
			AddMapping("type_postool_module_parent_type_postool_id", typeof(ALVITIA.Standard.RowIdentifier), true);
			AddMapping("type_postool_module_type_postool_id", typeof(ALVITIA.Standard.RowIdentifier), true);
		}
	}
}
