/*
 * Declares the shop table schema, mapping each shop column name to a CLR type and linking the
 * table to ShopModel. Ten columns, covering identity, address, external IDs and coordinates, are
 * registered with mustBeCoveredByServerQueryResult set to true. What that flag does is decided by
 * the Table base class. The signed and unsigned integer types chosen here set which values each
 * column can hold.
 */
using System;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;

namespace ALVITIA.Models {
	public sealed class ShopTable : Table {
		public ShopTable()
			: base("shop", typeof(ShopModel)) {
			this.AddMapping("shop_account", typeof(String));
			this.AddMapping("shop_account_id", typeof(RowIdentifier), mustBeCoveredByServerQueryResult:true);
			// City and zip are flagged, while the street lines and the *_ascii columns are not;
			// each variant is a separate column, and nothing here derives one from another.
			this.AddMapping("shop_addr_city", typeof(String), mustBeCoveredByServerQueryResult:true);
			this.AddMapping("shop_addr_city_ascii", typeof(String));
			this.AddMapping("shop_addr_country_id", typeof(RowIdentifier));
			this.AddMapping("shop_addr_street", typeof(String));
			this.AddMapping("shop_addr_street_ascii", typeof(String));
			this.AddMapping("shop_addr_street2", typeof(String));
			this.AddMapping("shop_addr_street2_ascii", typeof(String));
			this.AddMapping("shop_addr_zip", typeof(String), mustBeCoveredByServerQueryResult:true);
			this.AddMapping("shop_asset_guid", typeof(String));
			this.AddMapping("shop_channel", typeof(String));
			this.AddMapping("shop_channel_cluster", typeof(String));
			this.AddMapping("shop_criteria", typeof(String));
			this.AddMapping("shop_criteria_hard", typeof(String));
			this.AddMapping("shop_criteria_soft", typeof(String));
			this.AddMapping("shop_delivery_comment", typeof(String));
			this.AddMapping("shop_detail_channel", typeof(String));
			// Signed Int32, unlike the UInt32 counts such as shop_employee, so negative grades can
			// be represented.
			this.AddMapping("shop_dialogfeld_grade", typeof(Int32));
			this.AddMapping("shop_email", typeof(String));
			this.AddMapping("shop_employee", typeof(UInt32));
			this.AddMapping("shop_ext_id1", typeof(String), mustBeCoveredByServerQueryResult:true);
			this.AddMapping("shop_ext_id2", typeof(String), mustBeCoveredByServerQueryResult:true);
			this.AddMapping("shop_ext_id3", typeof(String));
			this.AddMapping("shop_fax", typeof(String));
			// Floor levels are signed, so a minimum below zero can be stored.
			this.AddMapping("shop_floor_level_max", typeof(Int32));
			this.AddMapping("shop_floor_level_min", typeof(Int32));
			this.AddMapping("shop_floorsalesmen_hhp", typeof(UInt32));
			// Coordinates are non-nullable Double and both are flagged.
			this.AddMapping("shop_geo_lat", typeof(Double), mustBeCoveredByServerQueryResult:true);
			this.AddMapping("shop_geo_lng", typeof(Double), mustBeCoveredByServerQueryResult:true);
			this.AddMapping("shop_has_division", typeof(String));
			this.AddMapping("shop_is_syvonex", typeof(UInt32), mustBeCoveredByServerQueryResult:true);
			this.AddMapping("shop_is_sis", typeof(Int32));
			this.AddMapping("shop_mapping_citycluster", typeof(String));
			this.AddMapping("shop_mapping_comment", typeof(String));
			this.AddMapping("shop_mapping_inhouseshare", typeof(String));
			this.AddMapping("shop_mapping_location", typeof(String));
			this.AddMapping("shop_mapping_sales", typeof(String));
			this.AddMapping("shop_mapping_shareofshelf", typeof(String));
			this.AddMapping("shop_mapping_shopsize", typeof(String));
			this.AddMapping("shop_name", typeof(String), mustBeCoveredByServerQueryResult:true);
			this.AddMapping("shop_name_ascii", typeof(String));
			this.AddMapping("shop_name_more", typeof(String));
			this.AddMapping("shop_name_more_ascii", typeof(String));
			this.AddMapping("shop_name_short", typeof(String));
			this.AddMapping("shop_opening_year", typeof(UInt32));
			this.AddMapping("shop_openinghours", typeof(String));
			// The bitmask is kept as a hex string, not as a number.
			this.AddMapping("shop_openinghours_bitmask_hex", typeof(String));
			this.AddMapping("shop_paceline_id", typeof(String), mustBeCoveredByServerQueryResult:true);
			this.AddMapping("shop_param1", typeof(String));
			this.AddMapping("shop_param2", typeof(String));
			this.AddMapping("shop_param3", typeof(String));
			this.AddMapping("shop_param4", typeof(String));
			this.AddMapping("shop_phone", typeof(String));
			// Both priority columns are signed Int32, unlike the unsigned rmd_space_prio in
			// RmdSpaceTable.
			this.AddMapping("shop_prio", typeof(Int32));
			this.AddMapping("shop_prio_effective", typeof(Int32));
			this.AddMapping("shop_shop_asset_is_prohibited", typeof(UInt32));
			this.AddMapping("shop_size_av", typeof(UInt32));
			this.AddMapping("shop_size_hhp", typeof(UInt32));
			this.AddMapping("shop_size_total", typeof(UInt32));
			this.AddMapping("shop_status", typeof(String));
			this.AddMapping("shop_type", typeof(String));
			// shop_wlan is a UInt32, and the SSID and password sit in their own String columns.
			this.AddMapping("shop_wlan", typeof(UInt32));
			this.AddMapping("shop_wlan_password", typeof(String));
			this.AddMapping("shop_wlan_ssid", typeof(String));
			this.AddMapping("shop_www", typeof(String));
		}
	}
}
