/*
 * Declares the tables and columns that the retail rollout data uses: stock, stock articles and
 * serials, actions, operations, operation groups, operation shops and operation group visibility
 * rules. All the work happens in the constructor, which runs one chain of inherited calls. Each
 * table starts with RequireTable. Foreign keys follow, most of them paired with a RequireRelation
 * call that names the table the key points at. Plain columns come last, each with a type string
 * and sometimes RequireIndex.Index.
 */
using System;
using ALVITIA.DatabaseSchema;

namespace ALVITIA.Retail {
	/// <summary>
	/// Has no fields of its own, so an instance is complete once the constructor has made its calls
	/// to the base class.
	/// </summary>
	public class SchemaDeclaration_Rollout : AbstractSchemaDeclaration {

		public SchemaDeclaration_Rollout() {
			RequireTable("stock");
			RequireColumn("stock", "stock_name", "string!");

			// stock_article_ext_id is declared as a foreign key with no RequireRelation call, so
			// no target table is named for it. The plain stock_article_ext_table column sits
			// beside it.
			RequireTable("stock_article");
			RequireForeignKey("stock_article", "stock_article_ext_id");
			RequireColumn("stock_article", "stock_article_name", "string!");
			RequireColumn("stock_article", "stock_article_ext_table", "string!");

			// Each serial row links to one article and one stock through the two key and relation
			// pairs below. The serial string itself is an indexed plain column, not a key.
			RequireTable("stock_serial");
			RequireForeignKey("stock_serial", "stock_article_id");
			RequireRelation("stock_serial", "stock_article_id", "stock_article");
			RequireForeignKey("stock_serial", "stock_id");
			RequireRelation("stock_serial", "stock_id", "stock");
			RequireColumn("stock_serial", "stock_article_serial", "string!", RequireIndex.Index);
			RequireColumn("stock_serial", "stock_serial_condition", "string!");
			// Declared with RequireColumn and the RowIdentifier type rather than
			// RequireForeignKey, so no relation is declared for it.
			RequireColumn("stock_serial", "stock_serial_property1_id", "RowIdentifier");

			RequireTable("action");
			// action carries seven foreign keys, each paired with its relation. Only the operation
			// shop key and the user key pass RequireIndex.Index.
			RequireForeignKey("action", "fms_survey_action_id");
			RequireRelation("action", "fms_survey_action_id", "fms_survey_action");
			RequireForeignKey("action", "action_operation_shop_id", RequireIndex.Index);
			RequireRelation("action", "action_operation_shop_id", "operation_shop");
			RequireForeignKey("action", "action_user_id", RequireIndex.Index);
			RequireRelation("action", "action_user_id", "user");
			RequireForeignKey("action", "action_ticket_type_issue_id");
			RequireRelation("action", "action_ticket_type_issue_id", "ticket_list_type_issue");
			RequireForeignKey("action", "action_ticket_issue_id");
			RequireRelation("action", "action_ticket_issue_id", "ticket_issue");
			RequireForeignKey("action", "action_request_type_issue_id");
			RequireRelation("action", "action_request_type_issue_id", "request_list_type_issue");
			RequireForeignKey("action", "action_request_issue_id");
			RequireRelation("action", "action_request_issue_id", "request_issue");

			// These three columns use "string" without the "!" suffix that most string columns
			// here carry, and none of them is declared as a key.
			RequireColumn("action", "type_material_id", "string");
			RequireColumn("action", "type_postool_id", "string");
			RequireColumn("action", "type_product_id", "string");
			// action_status and action_params are the only plain columns on action that ask for an
			// index.
			RequireColumn("action", "action_status", "string!", RequireIndex.Index);
			RequireColumn("action", "action_type", "string!");
			RequireColumn("action", "action_params", "string!", RequireIndex.Index);
			RequireColumn("action", "action_title", "string!");
			RequireColumn("action", "action_command", "string!");
			RequireColumn("action", "action_photo_param", "uint");
			RequireColumn("action", "action_comment_param", "uint");
			RequireColumn("action", "action_group", "string!");
			RequireColumn("action", "action_comment", "string!");
			// Start and end times use the UnixTimestamp type, as do the other time and date
			// columns in this declaration.
			RequireColumn("action", "action_time_start", "UnixTimestamp");
			RequireColumn("action", "action_time_end", "UnixTimestamp");
			RequireColumn("action", "action_geo_lat", "double");
			RequireColumn("action", "action_geo_lng", "double");
			RequireColumn("action", "action_file_guids", "string!");
			RequireColumn("action", "action_is_required", "uint");

			// operation links to an operation group and to fms_survey. Its status, type and name
			// are plain "string!" columns.
			RequireTable("operation");
			RequireForeignKey("operation", "operation_group_id");
			RequireRelation("operation", "operation_group_id", "operation_group");
			RequireForeignKey("operation", "fms_survey_id");
			RequireRelation("operation", "fms_survey_id", "fms_survey");
			RequireColumn("operation", "operation_type", "string!");
			RequireColumn("operation", "operation_name", "string!");
			RequireColumn("operation", "operation_status", "string!");
			RequireColumn("operation", "operation_subtitle", "string!");
			// Both start columns, operation_time_start and operation_app_time_start, are indexed,
			// while the matching end columns are not.
			RequireColumn("operation", "operation_time_start", "UnixTimestamp", RequireIndex.Index);
			RequireColumn("operation", "operation_time_end", "UnixTimestamp");
			RequireColumn("operation", "operation_app_time_start", "UnixTimestamp", RequireIndex.Index);
			RequireColumn("operation", "operation_app_time_end", "UnixTimestamp");

			RequireTable("operation_group");
			// The division key is indexed, and its relation points at list_division.
			RequireForeignKey("operation_group", "operation_group_division_id", RequireIndex.Index);
			RequireRelation("operation_group", "operation_group_division_id", "list_division");
			RequireColumn("operation_group", "operation_group_group", "string!");
			RequireColumn("operation_group", "operation_group_name", "string!");
			RequireColumn("operation_group", "operation_group_date_start", "UnixTimestamp");
			RequireColumn("operation_group", "operation_group_date_end", "UnixTimestamp");
			RequireColumn("operation_group", "operation_group_app_date_start", "UnixTimestamp");
			RequireColumn("operation_group", "operation_group_app_date_end", "UnixTimestamp");
			RequireColumn("operation_group", "operation_group_tour_offset", "int");
			RequireColumn("operation_group", "operation_group_use_checkin", "int");

			// operation_shop joins an operation to a shop through two indexed keys.
			// merchandiser_tour is its only indexed plain column.
			RequireTable("operation_shop");
			RequireForeignKey("operation_shop", "operation_shop_operation_id", RequireIndex.Index);
			RequireRelation("operation_shop", "operation_shop_operation_id", "operation");
			RequireForeignKey("operation_shop", "operation_shop_shop_id", RequireIndex.Index);
			RequireRelation("operation_shop", "operation_shop_shop_id", "shop");
			RequireColumn("operation_shop", "shop_ext_id1", "string!");
			RequireColumn("operation_shop", "merchandiser_tour", "string!", RequireIndex.Index);
			RequireColumn("operation_shop", "merchandiser_forecast", "UnixTimestamp");
			RequireColumn("operation_shop", "shop_geo_lat", "double");
			RequireColumn("operation_shop", "shop_geo_lng", "double");
			RequireColumn("operation_shop", "operation_shop_attempt", "int");
			RequireColumn("operation_shop", "operation_shop_checkin_time", "UnixTimestamp");
			RequireColumn("operation_shop", "operation_shop_checkout_time", "UnixTimestamp");
			
			// Declares no foreign keys. Source divisions and the target operation group are stored
			// as "string!" columns, and the order, importance and four can_ columns as uint.
			RequireTable("operation_group_visibility");
			RequireColumn("operation_group_visibility", "operation_group_visibility_order", "uint");
			RequireColumn("operation_group_visibility", "operation_group_visibility_importance", "uint");
			RequireColumn("operation_group_visibility", "operation_group_visibility_rule", "string!");
			RequireColumn("operation_group_visibility", "operation_group_visibility_source_user_company", "string!");
			RequireColumn("operation_group_visibility", "operation_group_visibility_source_user_role", "string!");
			RequireColumn("operation_group_visibility", "operation_group_visibility_source_division_cluster_id", "string!");
			RequireColumn("operation_group_visibility", "operation_group_visibility_source_division_id", "string!");
			RequireColumn("operation_group_visibility", "operation_group_visibility_source_division_sub_id", "string!");
			RequireColumn("operation_group_visibility", "operation_group_visibility_target_operation_group_id", "string!");
			RequireColumn("operation_group_visibility", "operation_group_visibility_can_see", "uint");
			RequireColumn("operation_group_visibility", "operation_group_visibility_can_see_detail", "uint");
			RequireColumn("operation_group_visibility", "operation_group_visibility_can_enumerate", "uint");
			RequireColumn("operation_group_visibility", "operation_group_visibility_can_edit", "uint");
		}
	}
}
