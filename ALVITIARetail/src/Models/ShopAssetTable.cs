/*
 * Declares the shop_asset table schema by mapping its 34 column names to CLR types and linking the
 * table to ShopAssetModel. Most of the columns are RowIdentifier links to other records, and 24 of
 * the columns are registered with mustBeCoveredByServerQueryResult set to true. The other ten
 * carry only local or descriptive data such as file paths, comment, MIME type, name and
 * coordinates. What the flag changes is decided by the Table base class.
 */
using System;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;

namespace ALVITIA.Models {
	public sealed class ShopAssetTable : Table {
		public ShopAssetTable()
			: base("shop_asset", typeof(ShopAssetModel)) {
			// The two underscore-prefixed path columns and local_file_path are mapped without the
			// flag, alongside file_id.
			this.AddMapping("_local_file_path_by_guid", typeof(string));
			this.AddMapping("_local_file_path_queued", typeof(string));
			// Each link column from here on carries the flag; file_id, param2 and the paths do
			// not.
			this.AddMapping("action_id", typeof(RowIdentifier), mustBeCoveredByServerQueryResult:true);
			this.AddMapping("competitor_id", typeof(RowIdentifier), mustBeCoveredByServerQueryResult:true);
			this.AddMapping("competitor_popmaterial_id", typeof(RowIdentifier), mustBeCoveredByServerQueryResult:true);
			this.AddMapping("competitor_postool_id", typeof(RowIdentifier), mustBeCoveredByServerQueryResult:true);
			this.AddMapping("competitor_sis_id", typeof(RowIdentifier), mustBeCoveredByServerQueryResult:true);
			this.AddMapping("division_id", typeof(RowIdentifier), mustBeCoveredByServerQueryResult:true);
			this.AddMapping("file_id", typeof(RowIdentifier));
			this.AddMapping("fms_survey_action_id", typeof(RowIdentifier), mustBeCoveredByServerQueryResult:true);
			this.AddMapping("local_file_path", typeof(string));
			this.AddMapping("material_id", typeof(RowIdentifier), mustBeCoveredByServerQueryResult:true);
			this.AddMapping("operation_id", typeof(RowIdentifier), mustBeCoveredByServerQueryResult:true);
			// Only param1 of the two free parameters is flagged.
			this.AddMapping("param1", typeof(String), mustBeCoveredByServerQueryResult:true);
			this.AddMapping("param2", typeof(String));
			this.AddMapping("postool_id", typeof(RowIdentifier), mustBeCoveredByServerQueryResult:true);
			this.AddMapping("product_id", typeof(RowIdentifier), mustBeCoveredByServerQueryResult:true);
			this.AddMapping("request_action_id", typeof(RowIdentifier), mustBeCoveredByServerQueryResult:true);
			this.AddMapping("request_issue_id", typeof(RowIdentifier), mustBeCoveredByServerQueryResult:true);
			this.AddMapping("shop_asset_comment", typeof(String));
			// The coordinates are plain Double, not nullable, so an unset position cannot be held
			// as null in this mapping.
			this.AddMapping("shop_asset_geo_lat", typeof(Double));
			this.AddMapping("shop_asset_geo_lng", typeof(Double));
			this.AddMapping("shop_asset_mime", typeof(String));
			this.AddMapping("shop_asset_name", typeof(String));
			// shop_asset_type is the only flagged column that is neither a link ID nor param1.
			this.AddMapping("shop_asset_type", typeof(String), mustBeCoveredByServerQueryResult:true);
			this.AddMapping("shop_contact_id", typeof(RowIdentifier), mustBeCoveredByServerQueryResult:true);
			this.AddMapping("shop_department_id", typeof(RowIdentifier), mustBeCoveredByServerQueryResult:true);
			this.AddMapping("shop_floorcheck_id", typeof(RowIdentifier), mustBeCoveredByServerQueryResult:true);
			this.AddMapping("shop_id", typeof(RowIdentifier), mustBeCoveredByServerQueryResult:true);
			this.AddMapping("ticket_action_id", typeof(RowIdentifier), mustBeCoveredByServerQueryResult:true);
			this.AddMapping("ticket_issue_id", typeof(RowIdentifier), mustBeCoveredByServerQueryResult:true);
			this.AddMapping("user_id", typeof(RowIdentifier), mustBeCoveredByServerQueryResult:true);
			this.AddMapping("visit_action_id", typeof(RowIdentifier), mustBeCoveredByServerQueryResult:true);
			this.AddMapping("visit_id", typeof(RowIdentifier), mustBeCoveredByServerQueryResult:true);
		}
	}
}
