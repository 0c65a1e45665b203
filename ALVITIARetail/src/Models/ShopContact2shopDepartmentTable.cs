/*
 * Maps the shop_contact2shop_department link table for ShopContact2shopDepartmentModel: two
 * identifier columns that tie a contact to a department, plus a type string.
 */
using ALVITIA.Models;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;

namespace ALVITIA.Models
{
	/// <summary>
	/// Database table that represents a "shop_contact2shop_department".
	/// </summary>
	public sealed class ShopContact2shopDepartmentTable : Table
	{
		public ShopContact2shopDepartmentTable() : base("shop_contact2shop_department", typeof(ShopContact2shopDepartmentModel))
		{
			// Only the two RowIdentifier columns get the true flag, the same two the model marks
			// [Indexed].
			AddMapping("shop_contact_id", typeof(RowIdentifier), true);
			AddMapping("shop_contact2shop_department_type", typeof(string));
			AddMapping("shop_department_id", typeof(RowIdentifier), true);
		}
	}
}
