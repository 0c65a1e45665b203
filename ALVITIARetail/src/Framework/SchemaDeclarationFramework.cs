/*
 * Declares the tables, columns, foreign keys and relations that the framework expects in its
 * database, using one constructor that calls the inherited Require methods in a fixed sequence.
 * Each block opens with RequireTable and then adds that table's columns, foreign keys and
 * relations, naming the table again in every call. A column's type is passed as a string such as
 * "uint", "int", "double", "long?", "UnixTimestamp", "TenantIdentifier" or "RowIdentifier", or
 * left out; a RequireIndex value goes either to a foreign key or to the named unique argument. The
 * class keeps no state of its own, so every declaration is made while an instance is being
 * constructed.
 */
using ALVITIA.DatabaseSchema;


namespace ALVITIA.Framework
{
	/// <summary>
	/// Has no fields and no members besides the constructor, so every declaration this class makes
	/// comes from the calls in that constructor.
	/// </summary>
	public class SchemaDeclarationFramework : AbstractSchemaDeclaration
	{
		/// <summary>
		/// Each call repeats its table name as the first argument, so the table argument, not the
		/// call's position, ties a column or key to its table. Blank lines and block comments only
		/// group the calls. The declarations do not follow dependency order: some relations name
		/// tables that are declared further down, such as list_company, fms_survey_action and
		/// list_division_cluster.
		/// </summary>
		public SchemaDeclarationFramework()
		{
			// The user table carries role, company, team and group as plain columns with no
			// relation, so nothing here links them to user_role, list_company or acl_group.
			RequireTable("user");
			RequireColumn("user", "user_role");
			RequireColumn("user", "user_company");
			RequireColumn("user", "user_team");
			RequireColumn("user", "user_group");
			// The login name and its three alias columns each pass RequireIndex.OPTIONAL as
			// unique. The password-hash columns below have no unique argument.
			RequireColumn("user", "user_name", unique: RequireIndex.OPTIONAL);
			RequireColumn("user", "user_name_alias", unique: RequireIndex.OPTIONAL);
			RequireColumn("user", "user_name_alias2", unique: RequireIndex.OPTIONAL);
			RequireColumn("user", "user_name_alias3", unique: RequireIndex.OPTIONAL);
			RequireColumn("user", "user_pass_hash");
			RequireColumn("user", "user_pass_hash2");
			// Flag-like and numeric columns pass "uint" as the third positional argument. Columns
			// with no type argument take whatever default the base declaration applies.
			RequireColumn("user", "user_pass_is_expired", "uint");
			RequireColumn("user", "user_inactivity_timeout_app", "uint");
			RequireColumn("user", "user_email");
			RequireColumn("user", "user_first");
			RequireColumn("user", "user_last");
			RequireColumn("user", "user_pseudonym");
			RequireColumn("user", "user_addr_street");
			RequireColumn("user", "user_addr_zip");
			RequireColumn("user", "user_addr_city");
			RequireColumn("user", "user_phone");
			RequireColumn("user", "user_cellphone");
			// The division columns are plain columns with no foreign key or relation to
			// list_division, list_division_cluster or list_division_sub, unlike the tables in the
			// LISTS block that do declare those relations.
			RequireColumn("user", "user_devision_default");
			RequireColumn("user", "user_division_ids");
			RequireColumn("user", "user_division_cluster_ids");
			RequireColumn("user", "user_division_sub_ids");
			RequireColumn("user", "dummy1");

			// Two columns only, a key and a title. No other table here declares a relation to
			// user_role; tables that refer to roles use plain role columns instead.
			RequireTable("user_role");
			RequireColumn("user_role", "user_role_key");
			RequireColumn("user_role", "user_role_title");

			// Each row names a company, a role and a target role, all as plain columns with no
			// relations, so this table links roles to target roles within one company by value
			// only.
			RequireTable("user_role_hierarchy");
			RequireColumn("user_role_hierarchy", "user_role_hierarchy_user_company");
			RequireColumn("user_role_hierarchy", "user_role_hierarchy_user_role");
			RequireColumn("user_role_hierarchy", "user_role_hierarchy_target_user_role");

			// Links a user to a tenant. The tenant id is the only column here with the
			// TenantIdentifier type. The company, role, group and team columns repeat the user
			// table's fields for each user and tenant pair.
			RequireTable("user2tenant");
			// The foreign key is declared first with RequireIndex.REQUIRED, then RequireRelation
			// names the target table for the same column. Most keys in this constructor use this
			// pair of calls.
			RequireForeignKey("user2tenant", "user2tenant_user_id", RequireIndex.REQUIRED);
			RequireRelation("user2tenant", "user2tenant_user_id", "user");
			RequireColumn("user2tenant", "user2tenant_tenant_id", "TenantIdentifier");
			RequireColumn("user2tenant", "user2tenant_user_company");
			RequireColumn("user2tenant", "user2tenant_user_role");
			RequireColumn("user2tenant", "user2tenant_user_group");
			RequireColumn("user2tenant", "user2tenant_user_team");

			// Repeats the user table's columns up to the cellphone under an account_user_ prefix,
			// but has no division or dummy columns. The two lists are separate literal calls, so a
			// change to one does not carry over to the other.
			RequireTable("account_user");
			RequireColumn("account_user", "account_user_role");
			RequireColumn("account_user", "account_user_company");
			RequireColumn("account_user", "account_user_team");
			RequireColumn("account_user", "account_user_group");
			RequireColumn("account_user", "account_user_name", unique: RequireIndex.OPTIONAL);
			RequireColumn("account_user", "account_user_name_alias", unique: RequireIndex.OPTIONAL);
			RequireColumn("account_user", "account_user_name_alias2", unique: RequireIndex.OPTIONAL);
			RequireColumn("account_user", "account_user_name_alias3", unique: RequireIndex.OPTIONAL);
			RequireColumn("account_user", "account_user_pass_hash");
			RequireColumn("account_user", "account_user_pass_hash2");
			RequireColumn("account_user", "account_user_pass_is_expired", "uint");
			RequireColumn("account_user", "account_user_inactivity_timeout_app", "uint");
			RequireColumn("account_user", "account_user_email");
			RequireColumn("account_user", "account_user_first");
			RequireColumn("account_user", "account_user_last");
			RequireColumn("account_user", "account_user_pseudonym");
			RequireColumn("account_user", "account_user_addr_street");
			RequireColumn("account_user", "account_user_addr_zip");
			RequireColumn("account_user", "account_user_addr_city");
			RequireColumn("account_user", "account_user_phone");
			RequireColumn("account_user", "account_user_cellphone");

			// The function name is the one column here that passes RequireIndex.OPTIONAL as
			// unique. The language version column is declared as "int", not "uint".
			RequireTable("expression_function");
			RequireColumn("expression_function", "expression_function_module");
			RequireColumn("expression_function", "expression_function_name", unique: RequireIndex.OPTIONAL);
			RequireColumn("expression_function", "expression_function_code");
			RequireColumn("expression_function", "expression_function_language_version", "int");

			// Rows are tied to a user by a plain user guid column, not by a foreign key to the
			// user table.
			RequireTable("expression_playground");
			RequireColumn("expression_playground", "expression_playground_user_guid");
			RequireColumn("expression_playground", "expression_playground_name");
			RequireColumn("expression_playground", "expression_playground_code");

			// The legal table's foreign key points at list_company, which is declared later in the
			// LISTS block. Version id and order are "int" columns, while type, version name and
			// body take the default type.
			RequireTable("_legal");
			RequireForeignKey("_legal", "legal_company_id", RequireIndex.REQUIRED);
			RequireRelation("_legal", "legal_company_id", "list_company");
			RequireColumn("_legal", "legal_type");
			RequireColumn("_legal", "legal_version_id", "int");
			RequireColumn("_legal", "legal_version_name");
			RequireColumn("_legal", "legal_body");
			RequireColumn("_legal", "legal_order", "int");

			// Consent rows carry a required foreign key to a legal entry, a UnixTimestamp consent
			// time, and the consenting user as a plain guid column rather than a relation.
			RequireTable("_legal_consent");
			RequireForeignKey("_legal_consent", "legal_consent_legal_id", RequireIndex.REQUIRED);
			RequireRelation("_legal_consent", "legal_consent_legal_id", "legal");
			RequireColumn("_legal_consent", "legal_consent_time_consent", "UnixTimestamp");
			RequireColumn("_legal_consent", "legal_consent_user_guid");
			RequireColumn("_legal_consent", "legal_consent_source");

			/* STORE */
			RequireTable("file");
			// Unlike most tables here, the file table's key columns have no table prefix, for
			// example user_id rather than file_user_id. shop_asset, fms_survey and
			// fms_survey_action follow the same bare form.
			RequireForeignKey("file", "user_id", RequireIndex.REQUIRED);
			RequireRelation("file", "user_id", "user");
			// file_base, file_group, file_param_1 and file_param_3 pass RequireIndex.OPTIONAL as
			// unique. The other file columns pass no unique argument.
			RequireColumn("file", "file_base", unique: RequireIndex.OPTIONAL);
			RequireColumn("file", "file_group", unique: RequireIndex.OPTIONAL);
			RequireColumn("file", "file_name");
			RequireColumn("file", "file_mime");
			RequireColumn("file", "file_suffix");
			RequireColumn("file", "file_param_1", unique: RequireIndex.OPTIONAL);
			RequireColumn("file", "file_param_2");
			// Uses named arguments, so unique can come before type. Elsewhere the type is the
			// third positional argument, with unique named after it.
			RequireColumn("file", "file_param_3", unique: RequireIndex.OPTIONAL, type: "long?");
			RequireColumn("file", "file_param_4", type: "long?");
			RequireColumn("file", "file_size", type: "long?");
			RequireColumn("file", "file_comment");
			// shop_asset repeats these three local path columns with the same names, so code that
			// handles them by name can treat both tables alike.
			RequireColumn("file", "local_file_path");
			RequireColumn("file", "_local_file_path_queued");
			RequireColumn("file", "_local_file_path_by_guid");


			// shop_asset has a required key to file and optional keys to survey actions, POS
			// tools, products, shops, users, departments and contacts. Only some of these target
			// tables are declared in this constructor.
			RequireTable("shop_asset");
			// Only the file key is REQUIRED. Every other shop_asset key passes
			// RequireIndex.OPTIONAL.
			RequireForeignKey("shop_asset", "file_id", RequireIndex.REQUIRED);
			RequireRelation("shop_asset", "file_id", "file");
			RequireForeignKey("shop_asset", "fms_survey_action_id", RequireIndex.OPTIONAL);
			RequireRelation("shop_asset", "fms_survey_action_id", "fms_survey_action");
			RequireForeignKey("shop_asset", "postool_id", RequireIndex.OPTIONAL);
			RequireRelation("shop_asset", "postool_id", "postool");
			RequireForeignKey("shop_asset", "product_id", RequireIndex.OPTIONAL);
			RequireRelation("shop_asset", "product_id", "product");
			RequireForeignKey("shop_asset", "shop_id", RequireIndex.OPTIONAL);
			RequireRelation("shop_asset", "shop_id", "shop");
			RequireForeignKey("shop_asset", "user_id", RequireIndex.OPTIONAL);
			RequireRelation("shop_asset", "user_id", "user");
			RequireForeignKey("shop_asset", "shop_department_id", RequireIndex.OPTIONAL);
			RequireRelation("shop_asset", "shop_department_id", "shop_department");
			RequireForeignKey("shop_asset", "shop_contact_id", RequireIndex.OPTIONAL);
			RequireRelation("shop_asset", "shop_contact_id", "shop_contact");
			RequireColumn("shop_asset", "local_file_path");
			RequireColumn("shop_asset", "_local_file_path_queued");
			RequireColumn("shop_asset", "_local_file_path_by_guid");

			// Its columns are named user_company and user_role with no acl_group_ prefix, the same
			// names the user table uses for its own columns. user_company passes
			// RequireIndex.OPTIONAL as unique.
			RequireTable("acl_group");
			RequireColumn("acl_group", "user_company", unique: RequireIndex.OPTIONAL);
			RequireColumn("acl_group", "user_role");

			// Holds a list name (unique OPTIONAL) and a key, followed by list_value_ columns with
			// a language-code suffix. Code that reads a localized value builds the column name
			// from this suffix set.
			RequireTable("list");
			RequireColumn("list", "list_name", unique: RequireIndex.OPTIONAL);
			RequireColumn("list", "list_key");
			RequireColumn("list", "list_value_DE");
			RequireColumn("list", "list_value_EN");
			RequireColumn("list", "list_value_FR");
			RequireColumn("list", "list_value_ES");
			RequireColumn("list", "list_value_IT");
			RequireColumn("list", "list_value_CZ");
			RequireColumn("list", "list_value_SK");
			RequireColumn("list", "list_value_PL");
			RequireColumn("list", "list_value_NL");
			RequireColumn("list", "list_value_BG");
			RequireColumn("list", "list_value_ET");
			RequireColumn("list", "list_value_IT");
			RequireColumn("list", "list_value_HR");
			RequireColumn("list", "list_value_LV");
			RequireColumn("list", "list_value_LT");
			RequireColumn("list", "list_value_PT");
			RequireColumn("list", "list_value_RO");
			RequireColumn("list", "list_value_ES");
			RequireColumn("list", "list_value_HU");

			// Help entries are selected by app name, company, page name and style id, all plain
			// columns with no relations.
			RequireTable("app_help");
			RequireColumn("app_help", "app_help_app_name");
			RequireColumn("app_help", "app_help_user_company");
			RequireColumn("app_help", "app_help_page_name");
			RequireColumn("app_help", "app_help_style_id");
			RequireColumn("app_help", "app_help_title");
			RequireColumn("app_help", "app_help_text");
			RequireColumn("app_help", "app_help_iconcolor");

			// Controls carry five rule-code sets, one unsuffixed and four with suffixes 2 to 5,
			// each with read, write and required. Next come the app, page and control identifiers,
			// then the build and flag columns, then eight indexed slots 0 to 7 for each of read,
			// write and required.
			RequireTable("app_permission_control");
			RequireColumn("app_permission_control", "app_permission_control_read_app_rule_code");
			RequireColumn("app_permission_control", "app_permission_control_write_app_rule_code");
			RequireColumn("app_permission_control", "app_permission_control_required_app_rule_code");
			RequireColumn("app_permission_control", "app_permission_control_read_app_rule_code2");
			RequireColumn("app_permission_control", "app_permission_control_write_app_rule_code2");
			RequireColumn("app_permission_control", "app_permission_control_required_app_rule_code2");
			RequireColumn("app_permission_control", "app_permission_control_read_app_rule_code3");
			RequireColumn("app_permission_control", "app_permission_control_write_app_rule_code3");
			RequireColumn("app_permission_control", "app_permission_control_required_app_rule_code3");
			RequireColumn("app_permission_control", "app_permission_control_read_app_rule_code4");
			RequireColumn("app_permission_control", "app_permission_control_write_app_rule_code4");
			RequireColumn("app_permission_control", "app_permission_control_required_app_rule_code4");
			RequireColumn("app_permission_control", "app_permission_control_read_app_rule_code5");
			RequireColumn("app_permission_control", "app_permission_control_write_app_rule_code5");
			RequireColumn("app_permission_control", "app_permission_control_required_app_rule_code5");
			RequireColumn("app_permission_control", "app_permission_control_app_name");
			RequireColumn("app_permission_control", "app_permission_control_page_name");
			RequireColumn("app_permission_control", "app_permission_control_control_type");
			RequireColumn("app_permission_control", "app_permission_control_control_name");
			// The build number is declared as "int", while is_active and the has_ flags are
			// "uint".
			RequireColumn("app_permission_control", "app_permission_control_app_version_build", "int");
			RequireColumn("app_permission_control", "app_permission_control_is_active", "uint");
			// The positional third argument "uint" gives the type, and the named unique argument
			// follows it.
			RequireColumn("app_permission_control", "app_permission_control_has_default_values", "uint", unique: RequireIndex.OPTIONAL);
			RequireColumn("app_permission_control", "app_permission_control_has_write", "uint");
			RequireColumn("app_permission_control", "app_permission_control_has_required", "uint");
			// These are eight read slots numbered 0 to 7, matched by eight write slots and eight
			// required slots below. A slot added to one group is not added to the others unless
			// its call is written out too.
			RequireColumn("app_permission_control", "app_permission_control_read_0");
			RequireColumn("app_permission_control", "app_permission_control_read_1");
			RequireColumn("app_permission_control", "app_permission_control_read_2");
			RequireColumn("app_permission_control", "app_permission_control_read_3");
			RequireColumn("app_permission_control", "app_permission_control_read_4");
			RequireColumn("app_permission_control", "app_permission_control_read_5");
			RequireColumn("app_permission_control", "app_permission_control_read_6");
			RequireColumn("app_permission_control", "app_permission_control_read_7");
			RequireColumn("app_permission_control", "app_permission_control_write_0");
			RequireColumn("app_permission_control", "app_permission_control_write_1");
			RequireColumn("app_permission_control", "app_permission_control_write_2");
			RequireColumn("app_permission_control", "app_permission_control_write_3");
			RequireColumn("app_permission_control", "app_permission_control_write_4");
			RequireColumn("app_permission_control", "app_permission_control_write_5");
			RequireColumn("app_permission_control", "app_permission_control_write_6");
			RequireColumn("app_permission_control", "app_permission_control_write_7");
			RequireColumn("app_permission_control", "app_permission_control_required_0");
			RequireColumn("app_permission_control", "app_permission_control_required_1");
			RequireColumn("app_permission_control", "app_permission_control_required_2");
			RequireColumn("app_permission_control", "app_permission_control_required_3");
			RequireColumn("app_permission_control", "app_permission_control_required_4");
			RequireColumn("app_permission_control", "app_permission_control_required_5");
			RequireColumn("app_permission_control", "app_permission_control_required_6");
			RequireColumn("app_permission_control", "app_permission_control_required_7");

			// The page table mirrors the control table's read side only. It has five read rule
			// codes, app and page names, build and active columns, and read slots 0 to 7, but no
			// write or required columns.
			RequireTable("app_permission_page");
			RequireColumn("app_permission_page", "app_permission_page_read_app_rule_code");
			RequireColumn("app_permission_page", "app_permission_page_read_app_rule_code2");
			RequireColumn("app_permission_page", "app_permission_page_read_app_rule_code3");
			RequireColumn("app_permission_page", "app_permission_page_read_app_rule_code4");
			RequireColumn("app_permission_page", "app_permission_page_read_app_rule_code5");
			RequireColumn("app_permission_page", "app_permission_page_app_name");
			RequireColumn("app_permission_page", "app_permission_page_page_name");
			RequireColumn("app_permission_page", "app_permission_page_app_version_build", "int");
			RequireColumn("app_permission_page", "app_permission_page_is_active", "uint");
			RequireColumn("app_permission_page", "app_permission_page_read_0");
			RequireColumn("app_permission_page", "app_permission_page_read_1");
			RequireColumn("app_permission_page", "app_permission_page_read_2");
			RequireColumn("app_permission_page", "app_permission_page_read_3");
			RequireColumn("app_permission_page", "app_permission_page_read_4");
			RequireColumn("app_permission_page", "app_permission_page_read_5");
			RequireColumn("app_permission_page", "app_permission_page_read_6");
			RequireColumn("app_permission_page", "app_permission_page_read_7");

			// Only the table name column is declared, and it passes RequireIndex.OPTIONAL as
			// unique.
			RequireTable("app_table");
			RequireColumn("app_table", "app_table_name", unique: RequireIndex.OPTIONAL);

			// Messages identify source and target users by plain guid columns, not relations.
			// Their displayed, seen and send times all use the UnixTimestamp type.
			RequireTable("app_message");
			RequireColumn("app_message", "app_message_machine_names_displayed");
			RequireColumn("app_message", "app_message_machine_names_seen");
			// Each time column in this constructor uses the "UnixTimestamp" type string, while the
			// cms, consent and check datetime columns use the same type under other names.
			RequireColumn("app_message", "app_message_time_displayed", "UnixTimestamp");
			RequireColumn("app_message", "app_message_time_seen", "UnixTimestamp");
			RequireColumn("app_message", "app_message_time_send", "UnixTimestamp");
			RequireColumn("app_message", "app_message_source_user_guid");
			RequireColumn("app_message", "app_message_target_user_guid");
			RequireColumn("app_message", "app_message_type");
			RequireColumn("app_message", "app_message_data");

			// Unlike app_message, notifications declare an optional foreign key and relation to
			// user. The displayed and seen machine-name columns match app_message's.
			RequireTable("app_notification");
			RequireForeignKey("app_notification", "app_notification_user_id", RequireIndex.OPTIONAL);
			RequireRelation("app_notification", "app_notification_user_id", "user");
			RequireColumn("app_notification", "app_notification_machine_names_displayed");
			RequireColumn("app_notification", "app_notification_machine_names_seen");
			RequireColumn("app_notification", "app_notification_time_displayed", "UnixTimestamp");
			RequireColumn("app_notification", "app_notification_time_seen", "UnixTimestamp");
			RequireColumn("app_notification", "app_notification_time_start", "UnixTimestamp");
			RequireColumn("app_notification", "app_notification_time_stop", "UnixTimestamp");
			RequireColumn("app_notification", "app_notification_title");
			RequireColumn("app_notification", "app_notification_message");
			RequireColumn("app_notification", "app_notification_category");
			RequireColumn("app_notification", "app_notification_color");
			RequireColumn("app_notification", "app_notification_icon_color");
			// Secrecy and the four is_ flags below use "uint". Title, message, category, colors
			// and group take the default type.
			RequireColumn("app_notification", "app_notification_secrecy", "uint");
			RequireColumn("app_notification", "app_notification_group");
			RequireColumn("app_notification", "app_notification_is_ongoing", "uint");
			RequireColumn("app_notification", "app_notification_is_high_priority", "uint");
			RequireColumn("app_notification", "app_notification_is_group_summary", "uint");
			RequireColumn("app_notification", "app_notification_is_cancelled", "uint");

			// Each row records one test run: app and build, start and stop times, the user's guid,
			// company and role, device and ABI details, status and the done and success flags. It
			// also stores test name, description and log, followed by runtime, build-host and
			// Android toolchain details.
			RequireTable("app_test_result");
			RequireColumn("app_test_result", "app_test_result_app_name");
			RequireColumn("app_test_result", "app_test_result_app_version_build", "uint");
			RequireColumn("app_test_result", "app_test_result_executable_name");
			RequireColumn("app_test_result", "app_test_result_time_start", "UnixTimestamp");
			RequireColumn("app_test_result", "app_test_result_time_stop", "UnixTimestamp");
			RequireColumn("app_test_result", "app_test_result_user_guid");
			RequireColumn("app_test_result", "app_test_result_user_company");
			RequireColumn("app_test_result", "app_test_result_user_role");
			RequireColumn("app_test_result", "app_test_result_language");
			RequireColumn("app_test_result", "app_test_result_manufacturer");
			RequireColumn("app_test_result", "app_test_result_model_code");
			RequireColumn("app_test_result", "app_test_result_machine_name");
			RequireColumn("app_test_result", "app_test_result_abi_short");
			RequireColumn("app_test_result", "app_test_result_abi_full");
			RequireColumn("app_test_result", "app_test_result_status");
			RequireColumn("app_test_result", "app_test_result_is_done", "uint");
			RequireColumn("app_test_result", "app_test_result_is_success", "uint");
			RequireColumn("app_test_result", "app_test_result_test_name");
			RequireColumn("app_test_result", "app_test_result_test_description");
			RequireColumn("app_test_result", "app_test_result_test_log");
			RequireColumn("app_test_result", "app_test_result_userinterface_type");
			RequireColumn("app_test_result", "app_test_result_runtimeframework_type");
			RequireColumn("app_test_result", "app_test_result_runtimeframework_name");
			RequireColumn("app_test_result", "app_test_result_runtimeframework_version");
			RequireColumn("app_test_result", "app_test_result_runtimeframework_is_aot");
			RequireColumn("app_test_result", "app_test_result_project_name");
			RequireColumn("app_test_result", "app_test_result_git_branch");
			RequireColumn("app_test_result", "app_test_result_build_timestamp");
			RequireColumn("app_test_result", "app_test_result_compiler_operating_system");
			RequireColumn("app_test_result", "app_test_result_compiler_host_name");
			RequireColumn("app_test_result", "app_test_result_xamarin_android_version");
			RequireColumn("app_test_result", "app_test_result_android_sdk_tools_version");
			RequireColumn("app_test_result", "app_test_result_android_sdk_platform_tools_version");
			RequireColumn("app_test_result", "app_test_result_android_sdk_build_tools_version");
			RequireColumn("app_test_result", "app_test_result_android_ndk_version");
			RequireColumn("app_test_result", "app_test_result_target_framework_version");
			RequireColumn("app_test_result", "app_test_result_aot_assemblies");
			RequireColumn("app_test_result", "app_test_result_android_supported_abis");
			RequireColumn("app_test_result", "app_test_result_enable_llvm");

			// Priority and visibility are "uint". The key passes RequireIndex.OPTIONAL as unique,
			// while group, label and value take the default type.
			RequireTable("_config");
			RequireColumn("_config", "config_priority", "uint");
			RequireColumn("_config", "config_is_visible", "uint");
			RequireColumn("_config", "config_key", unique: RequireIndex.OPTIONAL);
			RequireColumn("_config", "config_group");
			RequireColumn("_config", "config_label");
			RequireColumn("_config", "config_value");

			// The author has an optional relation to user and is also stored as a plain guid
			// column.
			RequireTable("comment");
			RequireForeignKey("comment", "comment_user_id", RequireIndex.OPTIONAL);
			RequireRelation("comment", "comment_user_id", "user");
			RequireColumn("comment", "comment_entity_table");
			// The commented row is given by a table name, a RowIdentifier id and a column name,
			// with no relation declared, so no single target table is fixed in the schema. The id
			// passes RequireIndex.OPTIONAL as unique.
			RequireColumn("comment", "comment_entity_id", unique: RequireIndex.OPTIONAL, type: "RowIdentifier");
			RequireColumn("comment", "comment_entity_column");
			RequireColumn("comment", "comment_user_guid");
			RequireColumn("comment", "comment_text");
			RequireColumn("comment", "comment_time_created", "UnixTimestamp");
			RequireColumn("comment", "comment_time_modified", "UnixTimestamp");


			/* LISTS */
			RequireTable("list_division");
			// Divisions form a three-level chain through required keys: list_division_sub points
			// to list_division, which points to list_division_cluster, declared just below.
			// list_division also keeps a plain division_cluster column next to the key.
			RequireForeignKey("list_division", "division_division_cluster_id", RequireIndex.REQUIRED);
			RequireRelation("list_division", "division_division_cluster_id", "list_division_cluster");
			RequireColumn("list_division", "division_key", unique: RequireIndex.OPTIONAL);
			RequireColumn("list_division", "division_title");
			RequireColumn("list_division", "division_cluster");

			// Each sub-division needs a parent division. The file guid is a plain column with no
			// relation to the file table.
			RequireTable("list_division_sub");
			RequireForeignKey("list_division_sub", "division_sub_division_id", RequireIndex.REQUIRED);
			RequireRelation("list_division_sub", "division_sub_division_id", "list_division");
			RequireColumn("list_division_sub", "division_sub_key", unique: RequireIndex.OPTIONAL);
			RequireColumn("list_division_sub", "division_sub_title");
			RequireColumn("list_division_sub", "division_sub_file_guid");

			// This is the top of the division chain and has no foreign keys, only a key (unique
			// OPTIONAL) and a title.
			RequireTable("list_division_cluster");
			RequireColumn("list_division_cluster", "division_cluster_key", unique: RequireIndex.OPTIONAL);
			RequireColumn("list_division_cluster", "division_cluster_title");

			// Target of the _legal relation declared earlier. Holds a key (unique OPTIONAL) and a
			// title.
			RequireTable("list_company");
			RequireColumn("list_company", "company_key", unique: RequireIndex.OPTIONAL);
			RequireColumn("list_company", "company_title");

			// SHOP
			RequireTable("shop");
			// The external id, name, zip, city, coordinates and the "uint" flag pass
			// RequireIndex.OPTIONAL as unique. The other shop columns do not.
			RequireColumn("shop", "shop_ext_id1", unique: RequireIndex.OPTIONAL);
			RequireColumn("shop", "shop_name", unique: RequireIndex.OPTIONAL);
			RequireColumn("shop", "shop_name_short");
			RequireColumn("shop", "shop_name_more");
			RequireColumn("shop", "shop_addr_street");
			RequireColumn("shop", "shop_addr_street2");
			RequireColumn("shop", "shop_addr_zip", unique: RequireIndex.OPTIONAL);
			RequireColumn("shop", "shop_addr_city", unique: RequireIndex.OPTIONAL);
			RequireColumn("shop", "shop_phone");
			RequireColumn("shop", "shop_fax");
			RequireColumn("shop", "shop_email");
			RequireColumn("shop", "shop_www");
			RequireColumn("shop", "shop_status");
			// Latitude and longitude are "double", with unique and type both passed by name.
			// shop_asset and fms_survey_action declare their coordinates as "double" too.
			RequireColumn("shop", "shop_geo_lat", unique: RequireIndex.OPTIONAL, type: "double");
			RequireColumn("shop", "shop_geo_lng", unique: RequireIndex.OPTIONAL, type: "double");
			// The _ascii columns that follow sit next to the name, street and city columns they
			// share a prefix with. Each one is a separate declared column.
			RequireColumn("shop", "shop_is_syvonex", "uint", unique: RequireIndex.OPTIONAL);
			RequireColumn("shop", "shop_name_ascii");
			RequireColumn("shop", "shop_name_more_ascii");
			RequireColumn("shop", "shop_addr_street_ascii");
			RequireColumn("shop", "shop_addr_street2_ascii");
			RequireColumn("shop", "shop_addr_city_ascii");
			RequireColumn("shop", "shop_has_division");                     // string csv of division.key tokens; check with = '' 
			RequireColumn("shop", "shop_shop_asset_is_prohibited", "uint");


			// Every cms entry needs a division through a required key. Its date is a
			// UnixTimestamp, and the two app flags are "uint".
			RequireTable("cms");
			RequireForeignKey("cms", "cms_division_id", RequireIndex.REQUIRED);
			RequireRelation("cms", "cms_division_id", "list_division");
			RequireColumn("cms", "cms_date", "UnixTimestamp");
			RequireColumn("cms", "cms_heading");
			RequireColumn("cms", "cms_sub_heading");
			RequireColumn("cms", "cms_info");
			RequireColumn("cms", "cms_content");
			RequireColumn("cms", "cms_type");
			RequireColumn("cms", "cms_prio");
			RequireColumn("cms", "cms_app_button_text");
			RequireColumn("cms", "cms_app_button_icon");
			RequireColumn("cms", "cms_app_is_news", "uint");
			RequireColumn("cms", "cms_app_is_button", "uint");

			// A cms file needs both a cms entry and a user. The file and thumbnail are referenced
			// by plain guid columns, not by relations to the file table.
			RequireTable("cms_file");
			RequireForeignKey("cms_file", "cms_file_cms_id", RequireIndex.REQUIRED);
			RequireRelation("cms_file", "cms_file_cms_id", "cms");
			RequireForeignKey("cms_file", "cms_file_user_id", RequireIndex.REQUIRED);
			RequireRelation("cms_file", "cms_file_user_id", "user");
			RequireColumn("cms_file", "cms_file_file_guid");
			RequireColumn("cms_file", "cms_file_thumb_file_guid");
			RequireColumn("cms_file", "cms_file_title");
			RequireColumn("cms_file", "cms_file_text");

			// The title passes RequireIndex.OPTIONAL as unique, and the regex column takes the
			// default type.
			RequireTable("list_type_validator");
			RequireColumn("list_type_validator", "type_validator_title", unique: RequireIndex.OPTIONAL);
			RequireColumn("list_type_validator", "type_validator_regex");


			// shop_asset was also declared in the STORE block with its keys and local path
			// columns. This block adds its name, type, location, mime, comment and param columns.
			RequireTable("shop_asset");
			RequireColumn("shop_asset", "shop_asset_name");
			RequireColumn("shop_asset", "shop_asset_type", unique: RequireIndex.OPTIONAL);
			RequireColumn("shop_asset", "shop_asset_geo_lat", "double");
			RequireColumn("shop_asset", "shop_asset_geo_lng", "double");
			RequireColumn("shop_asset", "shop_asset_mime");
			RequireColumn("shop_asset", "shop_asset_comment");
			RequireColumn("shop_asset", "param1", unique: RequireIndex.OPTIONAL);
			RequireColumn("shop_asset", "param2");


			// A survey requires a division, a label form and a user, and may have a survey type.
			// Status, interval, recurrence, the restrict flags and the hide-button flags are all
			// "uint".
			RequireTable("fms_survey");
			RequireForeignKey("fms_survey", "division_id", RequireIndex.REQUIRED);
			RequireRelation("fms_survey", "division_id", "list_division");
			// This key is declared without a RequireRelation call, so no target table is named for
			// it here.
			RequireForeignKey("fms_survey", "fms_survey_label_form_id", RequireIndex.REQUIRED);
			RequireForeignKey("fms_survey", "fms_type_survey_id", RequireIndex.OPTIONAL);
			RequireRelation("fms_survey", "fms_type_survey_id", "fms_list_type_survey");
			RequireForeignKey("fms_survey", "user_id", RequireIndex.REQUIRED);
			RequireRelation("fms_survey", "user_id", "user");
			RequireColumn("fms_survey", "fms_survey_type");
			RequireColumn("fms_survey", "fms_survey_name");
			RequireColumn("fms_survey", "fms_survey_status", "uint");
			RequireColumn("fms_survey", "fms_survey_time_start", "UnixTimestamp");
			RequireColumn("fms_survey", "fms_survey_time_end", "UnixTimestamp");
			RequireColumn("fms_survey", "fms_survey_interval", "uint");
			RequireColumn("fms_survey", "fms_survey_recurrence", "uint");
			RequireColumn("fms_survey", "fms_survey_restrict_shop", "uint");

			RequireColumn("fms_survey", "fms_survey_restrict_user", "uint");
			// The survey data column takes the default type. Whatever encoding its name implies is
			// not handled in this constructor.
			RequireColumn("fms_survey", "fms_survey_data_gzip_base64");


			RequireColumn("fms_survey", "fms_survey_comment");
			RequireColumn("fms_survey", "fms_survey_hide_btn_save", "uint");
			RequireColumn("fms_survey", "fms_survey_hide_btn_savesend", "uint");

			// An action must have a user and may point to a survey and a shop. The completion flag
			// and calendar week are "uint", while the check time and save time are UnixTimestamp.
			RequireTable("fms_survey_action");
			RequireForeignKey("fms_survey_action", "fms_survey_id", RequireIndex.OPTIONAL);
			RequireRelation("fms_survey_action", "fms_survey_id", "fms_survey");
			RequireForeignKey("fms_survey_action", "shop_id", RequireIndex.OPTIONAL);
			RequireRelation("fms_survey_action", "shop_id", "shop");
			RequireForeignKey("fms_survey_action", "user_id", RequireIndex.REQUIRED);
			RequireRelation("fms_survey_action", "user_id", "user");
			RequireColumn("fms_survey_action", "fms_survey_action_frontend");
			RequireColumn("fms_survey_action", "fms_survey_action_data");
			// The check comment, user name and datetime columns that follow are plain columns. The
			// user name is not a relation to the user table.
			RequireColumn("fms_survey_action", "fms_survey_action_is_completed", "uint");

			RequireColumn("fms_survey_action", "fms_survey_action_ctime_cw", "uint");
			RequireColumn("fms_survey_action", "fms_survey_action_check_comment");
			RequireColumn("fms_survey_action", "fms_survey_action_check_user_name");
			RequireColumn("fms_survey_action", "fms_survey_action_check_datetime", "UnixTimestamp");
			RequireColumn("fms_survey_action", "fms_survey_action_geo_lat", "double");
			RequireColumn("fms_survey_action", "fms_survey_action_geo_lng", "double");
			RequireColumn("fms_survey_action", "fms_survey_action_time_save", "UnixTimestamp");



			// Rows tie a survey to shops through rule, order and importance columns. The same
			// three columns appear in fms_survey_user and user_visibility, with order and
			// importance as "uint" in all three.
			RequireTable("fms_survey_shop");
			RequireForeignKey("fms_survey_shop", "fms_survey_id", RequireIndex.REQUIRED);
			RequireRelation("fms_survey_shop", "fms_survey_id", "fms_survey");
			// The channel, account, division, external id and paceline columns are plain values
			// with no relations, so they match shops by value only.
			RequireColumn("fms_survey_shop", "fms_survey_shop_rule");
			RequireColumn("fms_survey_shop", "fms_survey_shop_order", "uint");
			RequireColumn("fms_survey_shop", "fms_survey_shop_importance", "uint");
			RequireColumn("fms_survey_shop", "fms_survey_shop_channel");
			RequireColumn("fms_survey_shop", "fms_survey_shop_channel_cluster");
			RequireColumn("fms_survey_shop", "fms_survey_shop_detail_channel");
			RequireColumn("fms_survey_shop", "fms_survey_shop_account_id");
			RequireColumn("fms_survey_shop", "fms_survey_shop_division");
			RequireColumn("fms_survey_shop", "fms_survey_shop_ext_id1");
			RequireColumn("fms_survey_shop", "fms_survey_shop_paceline_id");

			// Targets a survey at users by company, role, group, division, subdivision and name,
			// all as plain columns. It uses the same rule, order and importance layout as
			// fms_survey_shop.
			RequireTable("fms_survey_user");
			RequireForeignKey("fms_survey_user", "fms_survey_id", RequireIndex.REQUIRED);
			RequireRelation("fms_survey_user", "fms_survey_id", "fms_survey");
			RequireColumn("fms_survey_user", "fms_survey_user_rule");
			RequireColumn("fms_survey_user", "fms_survey_user_order", "uint");
			RequireColumn("fms_survey_user", "fms_survey_user_importance", "uint");
			RequireColumn("fms_survey_user", "fms_survey_user_company");
			RequireColumn("fms_survey_user", "fms_survey_user_role");
			RequireColumn("fms_survey_user", "fms_survey_user_group");
			RequireColumn("fms_survey_user", "fms_survey_user_division");
			RequireColumn("fms_survey_user", "fms_survey_user_subdivision");
			RequireColumn("fms_survey_user", "fms_survey_user_name");

			// The survey type table referenced by fms_survey's optional key. Its file guid is a
			// plain column.
			RequireTable("fms_list_type_survey");
			RequireColumn("fms_list_type_survey", "fms_type_survey_title");
			RequireColumn("fms_list_type_survey", "fms_type_survey_file_guid");


			// Visibility rules pair source fields (company, role, division cluster, division,
			// sub-division) with matching target fields, plus rule, order and importance. None of
			// these columns declares a relation.
			RequireTable("user_visibility");
			RequireColumn("user_visibility", "user_visibility_order", "uint");
			RequireColumn("user_visibility", "user_visibility_importance", "uint");
			RequireColumn("user_visibility", "user_visibility_rule");
			RequireColumn("user_visibility", "user_visibility_source_user_company");
			RequireColumn("user_visibility", "user_visibility_source_user_role");
			RequireColumn("user_visibility", "user_visibility_source_division_cluster_id");
			RequireColumn("user_visibility", "user_visibility_source_division_id");
			RequireColumn("user_visibility", "user_visibility_source_division_sub_id");
			RequireColumn("user_visibility", "user_visibility_target_division_cluster_id");
			RequireColumn("user_visibility", "user_visibility_target_division_id");
			RequireColumn("user_visibility", "user_visibility_target_division_sub_id");
			RequireColumn("user_visibility", "user_visibility_target_user_company");
			RequireColumn("user_visibility", "user_visibility_target_user_role");
			// Each permission granted by a rule is a separate "uint" can_ column. Adding a
			// permission means adding another column declaration here.
			RequireColumn("user_visibility", "user_visibility_can_see_name", "uint");
			RequireColumn("user_visibility", "user_visibility_can_see_company", "uint");
			RequireColumn("user_visibility", "user_visibility_can_see_team", "uint");
			RequireColumn("user_visibility", "user_visibility_can_see_details", "uint");
			RequireColumn("user_visibility", "user_visibility_can_see_todo", "uint");
			RequireColumn("user_visibility", "user_visibility_can_enumerate", "uint");
			RequireColumn("user_visibility", "user_visibility_can_contact_cellphone", "uint");
			RequireColumn("user_visibility", "user_visibility_can_contact_phone", "uint");
			RequireColumn("user_visibility", "user_visibility_can_contact_email", "uint");
			RequireColumn("user_visibility", "user_visibility_can_edit", "uint");
		}
	}
}
