/*
 * Registers every shop_department column with its CLR type against ShopDepartmentModel, in the
 * same alphabetical order as the model's properties. Each name here must match the model's Column
 * attribute, and each type must match the property type: uint for the unsigned numeric columns,
 * int for the floor level, RowIdentifier for ids, and string for text. Adding a column means
 * adding a property and a mapping line.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;

namespace ALVITIA.Models
{
	public sealed class ShopDepartmentTable : Table
	{
		public ShopDepartmentTable() : base("shop_department", typeof(ShopDepartmentModel))
		{
			// The JSON-ignored string wrappers in the model have no mapping. Only the typed
			// columns are registered.
			AddMapping("shop_department_character", typeof(uint));
			AddMapping("shop_department_comment", typeof(string));
			AddMapping("shop_department_division_cluster_id", typeof(RowIdentifier));
			AddMapping("shop_department_division_id", typeof(RowIdentifier));
			AddMapping("shop_department_division_sub_id", typeof(RowIdentifier));
			AddMapping("shop_department_floor_level", typeof(int));
			AddMapping("shop_department_head_shop_contact_id", typeof(RowIdentifier));
			AddMapping("shop_department_height_to_build_area_cm", typeof(uint));
			AddMapping("shop_department_height_to_build_wall_cm", typeof(uint));
			AddMapping("shop_department_is_unavailable", typeof(uint));
			AddMapping("shop_department_location", typeof(uint));
			AddMapping("shop_department_marketing_boss_user_id", typeof(RowIdentifier));
			AddMapping("shop_department_marketing_user_id", typeof(RowIdentifier));
			AddMapping("shop_department_merchandise_user_id", typeof(RowIdentifier));
			AddMapping("shop_department_phone1", typeof(string));
			AddMapping("shop_department_rollout_shop_contact_id", typeof(RowIdentifier));
			AddMapping("shop_department_sales_boss_user_id", typeof(RowIdentifier));
			AddMapping("shop_department_sales_user_id", typeof(RowIdentifier));
			AddMapping("shop_department_salesforce_user_id", typeof(RowIdentifier));
			AddMapping("shop_department_shop_asset_guid", typeof(string));
			// The only column given the true flag, matching the single [Indexed] property
			// shop_department_shop_id in the model.
			AddMapping("shop_department_shop_id", typeof(RowIdentifier), true);
			AddMapping("shop_department_size_sqm", typeof(uint));
			AddMapping("shop_department_title", typeof(string));
			AddMapping("shop_department_type_shop_department_id", typeof(RowIdentifier));
		}
	}
}
