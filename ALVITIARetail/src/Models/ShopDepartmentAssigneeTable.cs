/*
 * Registers the six shop_department_assignee columns and their CLR types against
 * ShopDepartmentAssigneeModel, in the same order as the model's properties.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;

namespace ALVITIA.Models
{
	public sealed class ShopDepartmentAssigneeTable : Table
	{
		public ShopDepartmentAssigneeTable() : base("shop_department_assignee", typeof(ShopDepartmentAssigneeModel))
		{
			// The true flag goes only to the three id columns that the model marks [Indexed].
			AddMapping("shop_department_assignee_boss_user_id", typeof(RowIdentifier), true);
			AddMapping("shop_department_assignee_date_end", typeof(UnixTimestamp));
			AddMapping("shop_department_assignee_date_start", typeof(UnixTimestamp));
			AddMapping("shop_department_assignee_department", typeof(string));
			AddMapping("shop_department_assignee_shop_department_id", typeof(RowIdentifier), true);
			AddMapping("shop_department_assignee_user_id", typeof(RowIdentifier), true);
		}
	}
}
