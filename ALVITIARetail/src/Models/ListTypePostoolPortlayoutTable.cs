/*
 * Declares the list_type_postool_portlayout columns and their types for
 * ListTypePostoolPortlayoutModel in alphabetical order. Only
 * type_postool_portlayout_type_postool_id, the one column the model marks [Indexed], gets true as
 * its third argument.
 */
using System;
using ALVITIA.DatabaseSchema;

namespace ALVITIA.Models
{
	public sealed class ListTypePostoolPortlayoutTable : Table
	{
		public ListTypePostoolPortlayoutTable() : base("list_type_postool_portlayout", typeof(ListTypePostoolPortlayoutModel))
		{
			AddMapping("type_postool_portlayout_app_rendering_file_guid", typeof(System.String), false);
			AddMapping("type_postool_portlayout_description", typeof(System.String), false);
			AddMapping("type_postool_portlayout_is_default", typeof(uint), false);
			AddMapping("type_postool_portlayout_title", typeof(System.String), false);
			AddMapping("type_postool_portlayout_type_postool_id", typeof(ALVITIA.Standard.RowIdentifier), true);
		}
	}
}
