/*
 * Declares the list_type_product columns in alphabetical order, each with the type of its property
 * in ListTypeProductModel. The third argument is true only for type_product_division_id and
 * type_product_title, the two properties the model marks [Indexed]. ImageResource has no entry
 * here.
 */
using System;
using ALVITIA.DatabaseSchema;

namespace ALVITIA.Models
{
	public sealed class ListTypeProductTable : Table
	{
		public ListTypeProductTable() : base("list_type_product", typeof(ListTypeProductModel))
		{
			AddMapping("type_product_bg_color", typeof(System.String), false);
			AddMapping("type_product_category_name1", typeof(System.String), false);
			AddMapping("type_product_category_name2", typeof(System.String), false);
			AddMapping("type_product_category_name3", typeof(System.String), false);
			// Both date columns use UnixTimestamp, the type of their model properties, which
			// Newtonsoft.Json writes through UnixTimestampWrittenOutConverter.
			AddMapping("type_product_date_eol", typeof(UnixTimestamp), false);
			AddMapping("type_product_date_rental", typeof(UnixTimestamp), false);
			AddMapping("type_product_division_id", typeof(ALVITIA.Standard.RowIdentifier), true);
			AddMapping("type_product_family", typeof(System.String), false);
			AddMapping("type_product_family_cluster", typeof(System.String), false);
			AddMapping("type_product_family_sub", typeof(System.String), false);
			AddMapping("type_product_file_guid", typeof(System.String), false);
			AddMapping("type_product_has_serial", typeof(uint), false);
			AddMapping("type_product_modelcode", typeof(System.String), false);
			AddMapping("type_product_modelnr", typeof(System.String), false);
			AddMapping("type_product_seg_url", typeof(System.String), false);
			AddMapping("type_product_show_in_inquiry", typeof(uint), false);
			AddMapping("type_product_title", typeof(System.String), true);
			// This is false here, like the missing [Indexed] on the model property, so change both
			// together.
			AddMapping("type_product_type_validator_id", typeof(ALVITIA.Standard.RowIdentifier), false);
		}
	}
}
