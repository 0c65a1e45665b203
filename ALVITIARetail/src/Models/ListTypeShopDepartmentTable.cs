/*
 * Registers the four string columns of list_type_shop_department against
 * ListTypeShopDepartmentModel; the names must match that model's Column attributes.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;


namespace ALVITIA.Models
{
    public sealed class ListTypeShopDepartmentTable : Table
	{
        public ListTypeShopDepartmentTable() : base( "list_type_shop_department", typeof(ListTypeShopDepartmentModel) )
		{
			// No column here is flagged for indexing.
			AddMapping("type_shop_department_division_cluster_ids", typeof(string));
			AddMapping("type_shop_department_division_ids", typeof(string));
			AddMapping("type_shop_department_division_sub_ids", typeof(string));
			AddMapping("type_shop_department_title", typeof(string));

        }
    }
}
