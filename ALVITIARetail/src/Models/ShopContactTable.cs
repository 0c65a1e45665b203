/*
 * Registers the shop_contact table's ten columns for ShopContactModel: nine strings and one
 * shop_id identifier linking each contact to its shop.
 */
using ALVITIA.Models;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;

namespace ALVITIA.Models
{
	/// <summary>
	/// Database table that represents a "shop_contact".
	/// </summary>
	public sealed class ShopContactTable : Table
	{
		/// <summary>
		/// Each mapping name equals a Column attribute name on ShopContactModel.
		/// </summary>
		public ShopContactTable() : base("shop_contact", typeof(ShopContactModel))
		{
			AddMapping("shop_contact_email", typeof(string));
			AddMapping("shop_contact_fax", typeof(string));
			AddMapping("shop_contact_first", typeof(string));
			AddMapping("shop_contact_last", typeof(string));
			AddMapping("shop_contact_phone", typeof(string));
			AddMapping("shop_contact_phone2", typeof(string));
			AddMapping("shop_contact_shop_asset_guid", typeof(string));
			AddMapping("shop_contact_title", typeof(string));
			AddMapping("shop_contact_type", typeof(string));
			// Only shop_id gets the true flag, matching the model's single [Indexed] property.
			AddMapping("shop_id", typeof(RowIdentifier), true);
		}
	}
}
