/*
 * Builds a schema requirement set for tour planning from its constructor. Four user and tenant
 * tables are named with no columns, and planning columns are added to shop, request_issue and
 * visit. The operation and tourplanner_* tables are declared with RequireForeignKey calls, and
 * most of these are followed by a RequireRelation that names the target table. operation_group is
 * the hub: operation and every tourplanner_* table point to it, and it points back to
 * tourplanner_plan.
 */
using DateTime = System.DateTime;

namespace ALVITIA.Retail {

	/// <summary>
	/// Has no members besides its constructor, so its effect is the sequence of inherited calls
	/// made there.
	/// </summary>
	public class SchemaDeclaration_Tourplanner : ALVITIA.DatabaseSchema.AbstractSchemaDeclaration {

		/// <summary>
		/// Each foreign key passes its own index option. Where a target is named, the following
		/// RequireRelation repeats the same column string, so renaming a key means changing both
		/// calls.
		/// </summary>
		public SchemaDeclaration_Tourplanner() {

			// These four tables get RequireTable only, with no columns added here; user is the
			// relation target of tourplanner_plan_user_id below.
			this.RequireTable("user");
			this.RequireTable("user2tenant");
			this.RequireTable("staff_user");
			this.RequireTable("staff_user2tenant");

			this.RequireTable("shop");
			// shop_prio and shop_prio_effective are stored as two separate "int" columns, and this
			// schema does not derive one from the other. shop_is_sis is "int", not the "uint" used
			// by the is_ flags further down.
			this.RequireColumn("shop", "shop_prio", "int", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("shop", "shop_prio_effective", "int", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("shop", "shop_is_sis", "int", DatabaseSchema.RequireIndex.None);

			this.RequireTable("operation");
			// The key from operation to operation_group is unindexed, so looking up a group's
			// operations gets no index from this declaration.
			this.RequireForeignKey("operation", "operation_group_id", DatabaseSchema.RequireIndex.None);
			this.RequireRelation("operation", "operation_group_id", "operation_group");
			this.RequireColumn("operation", "operation_team", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("operation", "operation_type", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("operation", "operation_name", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("operation", "operation_subtitle", "string!", DatabaseSchema.RequireIndex.None);
			// The only operation column that asks for a Normal index.
			this.RequireColumn("operation", "operation_time_start", "UnixTimestamp", DatabaseSchema.RequireIndex.Normal);
			this.RequireColumn("operation", "operation_time_end", "UnixTimestamp", DatabaseSchema.RequireIndex.None);
			// Planned work time is a plain "int"; the schema records no unit for it.
			this.RequireColumn("operation", "operation_worktime_planned", "int", DatabaseSchema.RequireIndex.None);

			this.RequireTable("operation_group");
			// operation_group points to tourplanner_plan and tourplanner_plan points back to
			// operation_group, so the two tables reference each other. This key is indexed; the
			// reverse one is not.
			this.RequireForeignKey("operation_group", "operation_group_tourplanner_plan_id", DatabaseSchema.RequireIndex.Normal);
			this.RequireRelation("operation_group", "operation_group_tourplanner_plan_id", "tourplanner_plan");
			this.RequireColumn("operation_group", "operation_group_name", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("operation_group", "operation_group_type", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("operation_group", "operation_group_date_end", "UnixTimestamp", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("operation_group", "operation_group_date_start", "UnixTimestamp", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("operation_group", "operation_group_use_tourplanner", "int", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("operation_group", "operation_group_tour_offset", "int", DatabaseSchema.RequireIndex.None);

			// Links operation and shop. Both keys are indexed, so either side can be looked up
			// through an index.
			this.RequireTable("operation_shop");
			this.RequireForeignKey("operation_shop", "operation_shop_operation_id", DatabaseSchema.RequireIndex.Normal);
			this.RequireRelation("operation_shop", "operation_shop_operation_id", "operation");
			this.RequireForeignKey("operation_shop", "operation_shop_shop_id", DatabaseSchema.RequireIndex.Normal);
			this.RequireRelation("operation_shop", "operation_shop_shop_id", "shop");
			// merchandiser_tour is an indexed plain string, not a foreign key to tourplanner_tour.
			this.RequireColumn("operation_shop", "merchandiser_tour", "string!", DatabaseSchema.RequireIndex.Normal);
			this.RequireColumn("operation_shop", "merchandiser_forecast", "UnixTimestamp", DatabaseSchema.RequireIndex.None);

			// Only planning columns are added to request_issue here.
			this.RequireTable("request_issue");
			this.RequireColumn("request_issue", "request_issue_planned_date", "UnixTimestamp", DatabaseSchema.RequireIndex.None);
			// The planned user is a "RowIdentifier" column added with RequireColumn rather than
			// RequireForeignKey, so no relation to user is named for it.
			this.RequireColumn("request_issue", "request_issue_planned_user_id", "RowIdentifier", DatabaseSchema.RequireIndex.Normal);
			// The guid, day and index triple places an issue on a tour. Only the guid is indexed,
			// and day and index use "int?" where other integer columns use "int".
			this.RequireColumn("request_issue", "request_issue_planned_tourplanner_tour_guid", "string!", DatabaseSchema.RequireIndex.Normal);
			this.RequireColumn("request_issue", "request_issue_planned_tourplanner_tour_day", "int?", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("request_issue", "request_issue_planned_tourplanner_tour_index", "int?", DatabaseSchema.RequireIndex.None);

			// Repeats request_issue's guid, day and index triple under the visit prefix, with the
			// same types and index choices.
			this.RequireTable("visit");
			this.RequireColumn("visit", "visit_tourplanner_tour_guid", "string!", DatabaseSchema.RequireIndex.Normal);
			this.RequireColumn("visit", "visit_tourplanner_tour_day", "int?", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("visit", "visit_tourplanner_tour_index", "int?", DatabaseSchema.RequireIndex.None);

			this.RequireTable("tourplanner_plan");
			// A plan points to its operation group and, through tourplanner_plan_user_id, to user;
			// neither key asks for an index.
			this.RequireForeignKey("tourplanner_plan", "tourplanner_plan_operation_group_id", DatabaseSchema.RequireIndex.None);
			this.RequireRelation("tourplanner_plan", "tourplanner_plan_operation_group_id", "operation_group");
			this.RequireForeignKey("tourplanner_plan", "tourplanner_plan_user_id", DatabaseSchema.RequireIndex.None);
			this.RequireRelation("tourplanner_plan", "tourplanner_plan_user_id", "user");
			this.RequireColumn("tourplanner_plan", "tourplanner_plan_time_planned", "UnixTimestamp", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("tourplanner_plan", "tourplanner_plan_teams", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("tourplanner_plan", "tourplanner_plan_app_version_timestamp", "UnixTimestamp", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("tourplanner_plan", "tourplanner_plan_mode", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("tourplanner_plan", "tourplanner_plan_source", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("tourplanner_plan", "tourplanner_plan_title", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("tourplanner_plan", "tourplanner_plan_comment", "string!", DatabaseSchema.RequireIndex.None);
			// Each plan row holds two separate int counters, index_plan and index_save.
			this.RequireColumn("tourplanner_plan", "tourplanner_plan_index_plan", "int", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("tourplanner_plan", "tourplanner_plan_index_save", "int", DatabaseSchema.RequireIndex.None);

			this.RequireTable("tourplanner_tour");
			// Tours reference operation_group but not tourplanner_plan; a tour and a plan are
			// linked only through tourplanner_startingpoint rows.
			this.RequireForeignKey("tourplanner_tour", "tourplanner_tour_operation_group_id", DatabaseSchema.RequireIndex.None);
			this.RequireRelation("tourplanner_tour", "tourplanner_tour_operation_group_id", "operation_group");
			// The final and candidate user keys are indexed but have no RequireRelation call, so
			// no target table is named for either.
			this.RequireForeignKey("tourplanner_tour", "tourplanner_tour_user_id_final", DatabaseSchema.RequireIndex.Normal);
			this.RequireForeignKey("tourplanner_tour", "tourplanner_tour_user_id_candidate", DatabaseSchema.RequireIndex.Normal);
			this.RequireColumn("tourplanner_tour", "tourplanner_tour_title", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("tourplanner_tour", "tourplanner_tour_title_alias", "string!", DatabaseSchema.RequireIndex.None);
			// pass_hash is an unindexed string column.
			this.RequireColumn("tourplanner_tour", "tourplanner_tour_pass_hash", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("tourplanner_tour", "tourplanner_tour_comment", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("tourplanner_tour", "tourplanner_tour_team_name", "string!", DatabaseSchema.RequireIndex.None);
			// This is_locked flag and the one on tourplanner_startingpoint use "uint", unlike
			// shop_is_sis, which uses "int".
			this.RequireColumn("tourplanner_tour", "tourplanner_tour_is_locked", "uint", DatabaseSchema.RequireIndex.None);

			// A starting point belongs to a group, a tour and a plan at once; all three keys are
			// unindexed and each has a named relation.
			this.RequireTable("tourplanner_startingpoint");
			this.RequireForeignKey("tourplanner_startingpoint", "tourplanner_startingpoint_operation_group_id", DatabaseSchema.RequireIndex.None);
			this.RequireRelation("tourplanner_startingpoint", "tourplanner_startingpoint_operation_group_id", "operation_group");
			this.RequireForeignKey("tourplanner_startingpoint", "tourplanner_startingpoint_tourplanner_tour_id", DatabaseSchema.RequireIndex.None);
			this.RequireRelation("tourplanner_startingpoint", "tourplanner_startingpoint_tourplanner_tour_id", "tourplanner_tour");
			this.RequireForeignKey("tourplanner_startingpoint", "tourplanner_startingpoint_tourplanner_plan_id", DatabaseSchema.RequireIndex.None);
			this.RequireRelation("tourplanner_startingpoint", "tourplanner_startingpoint_tourplanner_plan_id", "tourplanner_plan");
			this.RequireColumn("tourplanner_startingpoint", "tourplanner_startingpoint_comment", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("tourplanner_startingpoint", "tourplanner_startingpoint_zip", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("tourplanner_startingpoint", "tourplanner_startingpoint_city", "string!", DatabaseSchema.RequireIndex.None);
			// The location is held both as zip and city and as lat/lng doubles, with an int
			// radius.
			this.RequireColumn("tourplanner_startingpoint", "tourplanner_startingpoint_geo_lat", "double", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("tourplanner_startingpoint", "tourplanner_startingpoint_geo_lng", "double", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("tourplanner_startingpoint", "tourplanner_startingpoint_radius", "int", DatabaseSchema.RequireIndex.None);
			// day_start and day_count are two plain ints describing a span of days; nothing here
			// limits their range.
			this.RequireColumn("tourplanner_startingpoint", "tourplanner_startingpoint_day_start", "int", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("tourplanner_startingpoint", "tourplanner_startingpoint_day_count", "int", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("tourplanner_startingpoint", "tourplanner_startingpoint_drives_home", "uint", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("tourplanner_startingpoint", "tourplanner_startingpoint_is_locked", "uint", DatabaseSchema.RequireIndex.None);

			// Teams link to group and plan. tourplanner_plan_teams and tourplanner_tour_team_name
			// are strings, not keys into this table.
			this.RequireTable("tourplanner_team");
			this.RequireForeignKey("tourplanner_team", "tourplanner_team_operation_group_id", DatabaseSchema.RequireIndex.None);
			this.RequireRelation("tourplanner_team", "tourplanner_team_operation_group_id", "operation_group");
			this.RequireForeignKey("tourplanner_team", "tourplanner_team_tourplanner_plan_id", DatabaseSchema.RequireIndex.None);
			this.RequireRelation("tourplanner_team", "tourplanner_team_tourplanner_plan_id", "tourplanner_plan");
			this.RequireColumn("tourplanner_team", "tourplanner_team_title", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("tourplanner_team", "tourplanner_team_is_algo_enabled", "uint", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("tourplanner_team", "tourplanner_team_algo_pass", "uint", DatabaseSchema.RequireIndex.None);

			// Has four foreign keys, to group, plan, starting point and shop, each with a named
			// relation and none indexed.
			this.RequireTable("tourplanner_shop");
			this.RequireForeignKey("tourplanner_shop", "tourplanner_shop_operation_group_id", DatabaseSchema.RequireIndex.None);
			this.RequireRelation("tourplanner_shop", "tourplanner_shop_operation_group_id", "operation_group");
			this.RequireForeignKey("tourplanner_shop", "tourplanner_shop_tourplanner_plan_id", DatabaseSchema.RequireIndex.None);
			this.RequireRelation("tourplanner_shop", "tourplanner_shop_tourplanner_plan_id", "tourplanner_plan");
			this.RequireForeignKey("tourplanner_shop", "tourplanner_shop_tourplanner_startingpoint_id", DatabaseSchema.RequireIndex.None);
			this.RequireRelation("tourplanner_shop", "tourplanner_shop_tourplanner_startingpoint_id", "tourplanner_startingpoint");
			this.RequireForeignKey("tourplanner_shop", "tourplanner_shop_shop_id", DatabaseSchema.RequireIndex.None);
			this.RequireRelation("tourplanner_shop", "tourplanner_shop_shop_id", "shop");
			this.RequireColumn("tourplanner_shop", "tourplanner_shop_assignment_source", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("tourplanner_shop", "tourplanner_shop_confirmation_status", "string!", DatabaseSchema.RequireIndex.None);
			// The tour is identified by its title string, not by a foreign key to
			// tourplanner_tour.
			this.RequireColumn("tourplanner_shop", "tourplanner_shop_tourplanner_tour_title", "string!", DatabaseSchema.RequireIndex.None);

			// Density rows point only to operation_group and carry a title, an address,
			// coordinates, an int value and an int radius in meters.
			this.RequireTable("tourplanner_density");
			this.RequireForeignKey("tourplanner_density", "tourplanner_density_operation_group_id", DatabaseSchema.RequireIndex.None);
			this.RequireRelation("tourplanner_density", "tourplanner_density_operation_group_id", "operation_group");
			this.RequireColumn("tourplanner_density", "tourplanner_density_title", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("tourplanner_density", "tourplanner_density_addr_zip", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("tourplanner_density", "tourplanner_density_addr_city", "string!", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("tourplanner_density", "tourplanner_density_geo_lat", "double", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("tourplanner_density", "tourplanner_density_geo_lng", "double", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("tourplanner_density", "tourplanner_density_value", "int", DatabaseSchema.RequireIndex.None);
			this.RequireColumn("tourplanner_density", "tourplanner_density_radius_meters", "int", DatabaseSchema.RequireIndex.None);
		}
	}
}
