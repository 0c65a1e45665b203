/*
 * Declares the staff tables: service areas, languages, staff user profiles, and the link tables
 * from staff users to languages and to tenants. The constructor runs one chain of inherited
 * Require calls per table, each starting with RequireTable and followed by keys and typed columns.
 * Unlike the rollout declaration, this file uses neither RequireRelation nor RequireIndex. As a
 * result, its foreign keys name no target table and no column asks for an index.
 */
using ALVITIA.DatabaseSchema;

namespace ALVITIA.Retail {
	/// <summary>
	/// Keeps no fields and does all its declaring in the constructor, the same way the rollout
	/// declaration does.
	/// </summary>
	public class SchemaDeclaration_Staff : AbstractSchemaDeclaration {

		public SchemaDeclaration_Staff() {

			// A staff area belongs to a staff user through its key and records a zip code, a
			// coordinate pair and a range.
			RequireTable("staff_area");
			RequireForeignKey("staff_area", "staff_area_staff_user_id");
			// staff_area_zip is a "string!" column, while the coordinates use double and the range
			// uses uint.
			RequireColumn("staff_area", "staff_area_zip", "string!");
			RequireColumn("staff_area", "staff_area_geo_lat", "double");
			RequireColumn("staff_area", "staff_area_geo_lng", "double");
			RequireColumn("staff_area", "staff_area_range", "uint");

			// staff_language has just one label column besides whatever RequireTable itself sets
			// up.
			RequireTable("staff_language");
			RequireColumn("staff_language", "staff_language_label", "string!");

			// staff_user holds the full profile, mostly as "string!" text columns and uint columns
			// for the has_ entries.
			RequireTable("staff_user");
			RequireForeignKey("staff_user", "staff_user_addr_country_id");
			RequireForeignKey("staff_user", "staff_user_addr_country_id");
			RequireForeignKey("staff_user", "staff_user_addr_country_id");
			// The contact and address columns below are all declared with the same "string!" type.
			RequireColumn("staff_user", "staff_user_email", "string!");
			RequireColumn("staff_user", "staff_user_team", "string!");
			RequireColumn("staff_user", "staff_user_salutation", "string!");
			RequireColumn("staff_user", "staff_user_first", "string!");
			RequireColumn("staff_user", "staff_user_last", "string!");
			RequireColumn("staff_user", "staff_user_addr_street", "string!");
			RequireColumn("staff_user", "staff_user_addr_streetnr", "string!");
			RequireColumn("staff_user", "staff_user_addr_zip", "string!");
			RequireColumn("staff_user", "staff_user_addr_city", "string!");
			RequireColumn("staff_user", "staff_user_phone", "string!");
			RequireColumn("staff_user", "staff_user_cellphone", "string!");
			// The address coordinates use double, the same as staff_area_geo_lat and
			// staff_area_geo_lng.
			RequireColumn("staff_user", "staff_user_addr_geo_lat", "double");
			RequireColumn("staff_user", "staff_user_addr_geo_lng", "double");
			// The has_ columns, here and in the skill and availability groups below, are all typed
			// uint.
			RequireColumn("staff_user", "staff_user_has_trading_licence", "uint");
			RequireColumn("staff_user", "staff_user_has_conduct_certificate", "uint");
			// staff_user_birthdate uses the UnixTimestamp type, like the time columns in the
			// rollout tables.
			RequireColumn("staff_user", "staff_user_birthdate", "UnixTimestamp");
			RequireColumn("staff_user", "staff_user_nationality", "string!");
			// staff_user_height is a uint, while the clothing, jeans and shoe sizes that follow
			// are "string!".
			RequireColumn("staff_user", "staff_user_height", "uint");
			RequireColumn("staff_user", "staff_user_size_clothes", "string!");
			RequireColumn("staff_user", "staff_user_size_jeans", "string!");
			RequireColumn("staff_user", "staff_user_size_shoes", "string!");
			RequireColumn("staff_user", "staff_user_has_piercing", "uint");
			RequireColumn("staff_user", "staff_user_has_vehicle", "uint");
			RequireColumn("staff_user", "staff_user_has_drivers_licence", "uint");
			RequireColumn("staff_user", "staff_user_drivers_licence_details", "string!");
			// The finance columns mix "string!" text with the uint column
			// staff_user_has_finance_ust.
			RequireColumn("staff_user", "staff_user_finance_authority", "string!");
			RequireColumn("staff_user", "staff_user_finance_tax_id", "string!");
			RequireColumn("staff_user", "staff_user_has_finance_ust", "uint");
			// The education, training, language and experience columns are free "string!" text.
			RequireColumn("staff_user", "staff_user_education", "string!");
			RequireColumn("staff_user", "staff_user_education_study", "string!");
			RequireColumn("staff_user", "staff_user_professional_training", "string!");
			RequireColumn("staff_user", "staff_user_languages_additional", "string!");
			RequireColumn("staff_user", "staff_user_experience_product", "string!");
			RequireColumn("staff_user", "staff_user_experience_company", "string!");
			// Each skill is a separate uint column, so adding a skill means adding another
			// RequireColumn call here.
			RequireColumn("staff_user", "staff_user_has_skill_sampling", "uint");
			RequireColumn("staff_user", "staff_user_has_skill_tasting", "uint");
			RequireColumn("staff_user", "staff_user_has_skill_teamleader", "uint");
			RequireColumn("staff_user", "staff_user_has_skill_moderation", "uint");
			RequireColumn("staff_user", "staff_user_has_skill_expert_service", "uint");
			RequireColumn("staff_user", "staff_user_has_skill_decoration", "uint");
			RequireColumn("staff_user", "staff_user_has_skill_merchandising", "uint");
			RequireColumn("staff_user", "staff_user_has_skill_hosting", "uint");
			RequireColumn("staff_user", "staff_user_has_skill_mysteryshopping", "uint");
			RequireColumn("staff_user", "staff_user_has_skill_leasing_fieldwork", "uint");
			RequireColumn("staff_user", "staff_user_has_skill_hosting_vip", "uint");
			RequireColumn("staff_user", "staff_user_has_skill_catering", "uint");
			RequireColumn("staff_user", "staff_user_has_skill_callcenter", "uint");
			RequireColumn("staff_user", "staff_user_has_skill_interview", "uint");
			RequireColumn("staff_user", "staff_user_has_skill_flyer", "uint");
			// Availability is likewise split into one uint column per option, from day through
			// travel.
			RequireColumn("staff_user", "staff_user_has_availability_day", "uint");
			RequireColumn("staff_user", "staff_user_has_availability_night", "uint");
			RequireColumn("staff_user", "staff_user_has_availability_weekend", "uint");
			RequireColumn("staff_user", "staff_user_has_availability_always", "uint");
			RequireColumn("staff_user", "staff_user_has_availability_city", "uint");
			RequireColumn("staff_user", "staff_user_has_availability_regional", "uint");
			RequireColumn("staff_user", "staff_user_has_availability_travel", "uint");

			// staff_user2language pairs a staff user with a staff language through two keys. It
			// stores the skill level as a "string!" column.
			RequireTable("staff_user2language");
			RequireForeignKey("staff_user2language", "staff_user2language_staff_user_id");
			RequireForeignKey("staff_user2language", "staff_user2language_staff_language_id");
			RequireColumn("staff_user2language", "staff_user2language_skill_level", "string!");

			// staff_user2tenant links a staff user by foreign key to a tenant.
			RequireTable("staff_user2tenant");
			RequireForeignKey("staff_user2tenant", "staff_user2tenant_staff_user_id");
			// The tenant is held in a TenantIdentifier column rather than declared with
			// RequireForeignKey.
			RequireColumn("staff_user2tenant", "staff_user2tenant_tenant_id", "TenantIdentifier");
			// The role is a "string!" column, while qualification, experience and the enabled
			// column are uint.
			RequireColumn("staff_user2tenant", "staff_user2tenant_user_role", "string!");
			RequireColumn("staff_user2tenant", "staff_user2tenant_qualification", "uint");
			RequireColumn("staff_user2tenant", "staff_user2tenant_experience", "uint");
			RequireColumn("staff_user2tenant", "staff_user2tenant_enabled", "uint");
		}
	}
}
