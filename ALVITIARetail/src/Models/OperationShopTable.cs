/*
 * Declares the operation_shop table and maps each of the model's column names to its stored type,
 * linking the table to OperationShopModel.
 */
using ALVITIA.Standard;
using ALVITIA.DatabaseSchema;
using ALVITIA.Attributes;
using ALVITIA.Retail;

namespace ALVITIA.Models
{
	public sealed class OperationShopTable : Table
	{
		public OperationShopTable() : base("operation_shop", typeof(OperationShopModel))
		{
			AddMapping("merchandiser_forecast", typeof(UnixTimestamp));
			// The true flag goes to exactly the three columns that the model marks [Indexed].
			AddMapping("merchandiser_tour", typeof(string), true);
			AddMapping("operation_shop_attempt", typeof(int));
			AddMapping("operation_shop_checkin_time", typeof(UnixTimestamp));
			AddMapping("operation_shop_checkout_time", typeof(UnixTimestamp));
			AddMapping("operation_shop_operation_id", typeof(RowIdentifier), true);
			AddMapping("operation_shop_shop_id", typeof(RowIdentifier), true);
			AddMapping("shop_ext_id1", typeof(string));
			AddMapping("shop_geo_lat", typeof(double));
			AddMapping("shop_geo_lng", typeof(double));
		}
	}
}
