/*
 * Declares the two list_type_product_software columns for ListTypeProductSoftwareModel. Both get
 * false as the third argument, matching the model, which marks no column [Indexed].
 */
using System;
using ALVITIA.DatabaseSchema;

namespace ALVITIA.Models
{
	public sealed class ListTypeProductSoftwareTable : Table
	{
		public ListTypeProductSoftwareTable() : base("list_type_product_software", typeof(ListTypeProductSoftwareModel))
		{
			AddMapping("type_product_software_title", typeof(System.String), false);
			AddMapping("type_product_software_type_product_id", typeof(ALVITIA.Standard.RowIdentifier), false);
		}
	}
}
