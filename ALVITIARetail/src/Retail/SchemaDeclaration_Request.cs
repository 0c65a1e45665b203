/*
 * Declares, in one constructor, the tables and columns used for request issues: the issues
 * themselves and their groups, per-issue field values, the form, tab and block layout that places
 * fields, request types, statuses and transitions, comments, files, filters, users, watchers, app
 * actions, and order-limit groups and rules. Every declaration goes through the inherited
 * RequireTable, RequireColumn, RequireForeignKey and RequireRelation calls, so the schema is
 * whatever those calls gather when an instance is built. Each table's own column calls come after
 * its RequireTable call, but relation targets such as request_status are named before their
 * RequireTable appears further down.
 */
using System.Linq.Expressions;
using ALVITIA.DatabaseSchema;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Has no fields and no members other than its constructor. It contributes to the schema only
    /// through the inherited Require* calls made while it is being constructed.
    /// </summary>
    public class SchemaDeclaration_Request : AbstractSchemaDeclaration
    {
        /// <summary>
        /// Runs as a flat sequence with no branches, loops or parameters, so every instance makes
        /// the same calls. Column types are passed as strings from a small set of spellings:
        /// "string!", "string", "uint", "int", "double", "double?", "UnixTimestamp" and
        /// "RowIdentifier". RequireIndex.Yes is an optional last argument to both RequireForeignKey
        /// and RequireColumn. Each block follows the same pattern of RequireTable first and then
        /// that table's columns, and new tables should keep that order.
        /// </summary>
        public SchemaDeclaration_Request()
        {
            ////////////////////////////////////////////
            // "request_issue_group" contains information about request issue groups.
            this.RequireTable("request_issue_group");
            // This is the only call made on request_issue_group after RequireTable. It adds a
            // foreign-key column named "dummy", with no RequireRelation naming a target. Issues
            // point at a group from the other side, through request_issue_request_issue_group_id
            // further down.
            this.RequireForeignKey("request_issue_group", "dummy");

            ////////////////////////////////////////////
            // "request_issue" contains information about requests. Individual issues are grouped together.
            this.RequireTable("request_issue");
            // The status key is declared without RequireIndex.Yes and then tied by RequireRelation
            // to request_status. That table's RequireTable call only comes much later in this
            // constructor, so a relation can name its target before the target table is declared.
            this.RequireForeignKey("request_issue", "request_issue_request_status_id");
            this.RequireRelation("request_issue", "request_issue_request_status_id", "request_status");
            // The shop key is indexed and related to "shop", a table that gets no RequireTable
            // call in this constructor. RequireRelation is therefore also used with targets
            // declared elsewhere.
            this.RequireForeignKey("request_issue", "request_issue_shop_id", RequireIndex.Yes);
            this.RequireRelation("request_issue", "request_issue_shop_id", "shop");
            // The group key is indexed, but unlike the status, shop and division keys it gets no
            // RequireRelation. Its link to request_issue_group is carried only by the column name.
            this.RequireForeignKey("request_issue", "request_issue_request_issue_group_id", RequireIndex.Yes);

            ////////////////////////////////////////////
            // Columns with user input
            this.RequireColumn("request_issue", "request_issue_title", "string!");
            this.RequireColumn("request_issue", "request_issue_description", "string!");
            // The assignee, modifier and creator keys are all indexed foreign keys. None of them
            // gets a RequireRelation to "user", whereas request_comment, request_file,
            // request_user, request_watcher and request_action do relate their user keys to
            // "user".
            this.RequireForeignKey("request_issue", "request_issue_user_id_assignee", RequireIndex.Yes);
            this.RequireForeignKey("request_issue", "request_issue_user_id_modifier", RequireIndex.Yes);
            this.RequireForeignKey("request_issue", "request_issue_user_id_creator", RequireIndex.Yes);
            // This is the only request_issue column whose name lacks the "request_issue_" prefix
            // and starts with an underscore instead. Code that builds column names from the table
            // prefix will not produce this name.
            this.RequireColumn("request_issue", "_is_not_yet_explicitly_saved", "uint");
            // The lifecycle moments (assigned, modified, created, approved, accepted, then open,
            // closed, progress, resolved, declined, reopened) are each a separate UnixTimestamp
            // column. Recording a new kind of moment therefore means adding another column here.
            this.RequireColumn("request_issue", "request_issue_time_assigned", "UnixTimestamp");
            this.RequireColumn("request_issue", "request_issue_time_modified", "UnixTimestamp");
            this.RequireColumn("request_issue", "request_issue_time_created", "UnixTimestamp");
            this.RequireColumn("request_issue", "request_issue_time_approved", "UnixTimestamp");
            this.RequireColumn("request_issue", "request_issue_time_accepted", "UnixTimestamp");
            // date_load and date_finished are declared as UnixTimestamp even though they are named
            // "date". In contrast, request_issue_date_estimated and request_issue_date_target
            // further down are "string!" columns, so the date_ prefix does not fix the stored
            // type.
            this.RequireColumn("request_issue", "request_issue_date_load", "UnixTimestamp");
            this.RequireColumn("request_issue", "request_issue_date_finished", "UnixTimestamp");
            this.RequireColumn("request_issue", "request_issue_time_open", "UnixTimestamp");
            this.RequireColumn("request_issue", "request_issue_time_closed", "UnixTimestamp");
            this.RequireColumn("request_issue", "request_issue_time_progress", "UnixTimestamp");
            this.RequireColumn("request_issue", "request_issue_time_resolved", "UnixTimestamp");
            this.RequireColumn("request_issue", "request_issue_time_declined", "UnixTimestamp");
            this.RequireColumn("request_issue", "request_issue_time_reopened", "UnixTimestamp");
            this.RequireColumn("request_issue", "request_issue_resolution", "string!");
            this.RequireColumn("request_issue", "request_issue_priority", "string!");
            // The source is held as a table name in a "string!" column plus a RowIdentifier, with
            // no foreign key or relation. The link therefore points at whatever table the text
            // names, not at one declared target.
            this.RequireColumn("request_issue", "request_issue_source_table", "string!");
            this.RequireColumn("request_issue", "request_issue_source_entity_id", "RowIdentifier");
            // The pickup, delivery and preparation company ids, the target shop and the shop
            // contact are plain RowIdentifier columns. Unlike request_issue_shop_id, they are
            // declared without RequireForeignKey or RequireRelation.
            this.RequireColumn("request_issue", "request_issue_pickup_company_id", "RowIdentifier");
            this.RequireColumn("request_issue", "request_issue_pickup_type", "string!");
            this.RequireColumn("request_issue", "request_issue_delivery_company_id", "RowIdentifier");
            this.RequireColumn("request_issue", "request_issue_delivery_type", "string!");
            this.RequireColumn("request_issue", "request_issue_preparation_company_id", "RowIdentifier");
            this.RequireColumn("request_issue", "request_issue_target_shop_id", "RowIdentifier");
            this.RequireColumn("request_issue", "request_issue_shop_contact_id", "RowIdentifier");
            // Six steps (drive, text, photo, pickup, delivery, done) each get a UnixTimestamp
            // column here and a matching "string!" status column just below. Adding a step means
            // adding both columns so the two runs stay in step.
            this.RequireColumn("request_issue", "request_issue_action_time_drive", "UnixTimestamp");
            this.RequireColumn("request_issue", "request_issue_action_time_text", "UnixTimestamp");
            this.RequireColumn("request_issue", "request_issue_action_time_photo", "UnixTimestamp");
            this.RequireColumn("request_issue", "request_issue_action_time_pickup", "UnixTimestamp");
            this.RequireColumn("request_issue", "request_issue_action_time_delivery", "UnixTimestamp");
            this.RequireColumn("request_issue", "request_issue_action_time_done", "UnixTimestamp");
            this.RequireColumn("request_issue", "request_issue_action_status_drive", "string!");
            this.RequireColumn("request_issue", "request_issue_action_status_text", "string!");
            this.RequireColumn("request_issue", "request_issue_action_status_photo", "string!");
            this.RequireColumn("request_issue", "request_issue_action_status_pickup", "string!");
            this.RequireColumn("request_issue", "request_issue_action_status_delivery", "string!");
            this.RequireColumn("request_issue", "request_issue_action_status_done", "string!");
            // There are four numbered slots for each of product, type_product, postool and
            // type_postool, which makes sixteen RowIdentifier columns and no relations. An issue
            // can reference at most four of each kind without new columns.
            this.RequireColumn("request_issue", "request_issue_product_id1", "RowIdentifier");
            this.RequireColumn("request_issue", "request_issue_product_id2", "RowIdentifier");
            this.RequireColumn("request_issue", "request_issue_product_id3", "RowIdentifier");
            this.RequireColumn("request_issue", "request_issue_product_id4", "RowIdentifier");
            this.RequireColumn("request_issue", "request_issue_type_product_id1", "RowIdentifier");
            this.RequireColumn("request_issue", "request_issue_type_product_id2", "RowIdentifier");
            this.RequireColumn("request_issue", "request_issue_type_product_id3", "RowIdentifier");
            this.RequireColumn("request_issue", "request_issue_type_product_id4", "RowIdentifier");
            this.RequireColumn("request_issue", "request_issue_postool_id1", "RowIdentifier");
            this.RequireColumn("request_issue", "request_issue_postool_id2", "RowIdentifier");
            this.RequireColumn("request_issue", "request_issue_postool_id3", "RowIdentifier");
            this.RequireColumn("request_issue", "request_issue_postool_id4", "RowIdentifier");
            this.RequireColumn("request_issue", "request_issue_type_postool_id1", "RowIdentifier");
            this.RequireColumn("request_issue", "request_issue_type_postool_id2", "RowIdentifier");
            this.RequireColumn("request_issue", "request_issue_type_postool_id3", "RowIdentifier");
            this.RequireColumn("request_issue", "request_issue_type_postool_id4", "RowIdentifier");
            // This is the only column in the file declared as plain "string" rather than
            // "string!". It has no numbered siblings 2 to 4, unlike the postool id slots above.
            this.RequireColumn("request_issue", "request_issue_postool_condition1", "string");
            // The division key is both indexed and related, to list_division. That target is not
            // declared in this constructor.
            this.RequireForeignKey("request_issue", "request_issue_division_id", RequireIndex.Yes);
            this.RequireRelation("request_issue", "request_issue_division_id", "list_division");
            this.RequireColumn("request_issue", "request_issue_dfd_order_id", "string!");
            this.RequireColumn("request_issue", "request_issue_material_required", "string!");
            // The duration is an unsigned integer. The next column, the estimated date, is kept as
            // "string!" rather than as a timestamp.
            this.RequireColumn("request_issue", "request_issue_duration", "uint");
            this.RequireColumn("request_issue", "request_issue_date_estimated", "string!");
            this.RequireColumn("request_issue", "request_issue_checkin_time", "UnixTimestamp");
            this.RequireColumn("request_issue", "request_issue_checkout_time", "UnixTimestamp");
            this.RequireColumn("request_issue", "request_issue_planned_date", "UnixTimestamp");
            // The planned user is declared with RequireColumn plus RequireIndex.Yes rather than
            // with RequireForeignKey. This shows that an index can be requested on a plain
            // RowIdentifier column that has no relation.
            this.RequireColumn("request_issue", "request_issue_planned_user_id", "RowIdentifier", RequireIndex.Yes);
            // The tour planner guid is a text column that is indexed. It is the only "string!"
            // column in the file given RequireIndex.Yes.
            this.RequireColumn("request_issue", "request_issue_planned_tourplanner_tour_guid", "string!", RequireIndex.Yes);
            // Yes/no style values in this file are declared as "uint" columns, not as a boolean
            // type. is_finished, the two cost approval columns, is_print and check all follow
            // this.
            this.RequireColumn("request_issue", "request_issue_is_finished", "uint");
            // Both cost columns are "double?", while the geo coordinates on request_action are
            // declared as plain "double". The question mark is the only difference in the declared
            // type.
            this.RequireColumn("request_issue", "request_issue_costs", "double?");
            this.RequireColumn("request_issue", "request_issue_costs_external", "double?");
            this.RequireColumn("request_issue", "request_issue_costs_is_approved", "uint");
            this.RequireColumn("request_issue", "request_issue_costs_external_is_approved", "uint");
            this.RequireColumn("request_issue", "request_issue_cost_center", "string!");
            this.RequireColumn("request_issue", "request_issue_extrabilling", "string!");
            this.RequireColumn("request_issue", "request_issue_budget", "string!");
            this.RequireColumn("request_issue", "request_issue_review_dfd", "string!");
            // is_print and check are uint columns. check_date is a UnixTimestamp, which pairs
            // check with a stored moment.
            this.RequireColumn("request_issue", "request_issue_is_print", "uint");
            this.RequireColumn("request_issue", "request_issue_check", "uint");
            this.RequireColumn("request_issue", "request_issue_check_date", "UnixTimestamp");
            this.RequireColumn("request_issue", "request_issue_provider", "string!");
            // The delivery address is held inline as text columns (name, name_more, street,
            // street2, zip, city) beside a RowIdentifier for a user address. The country and
            // country state are RowIdentifier columns with no relation.
            this.RequireColumn("request_issue", "request_issue_delivery_user_address_id", "RowIdentifier");
            this.RequireColumn("request_issue", "request_issue_delivery_name", "string!");
            this.RequireColumn("request_issue", "request_issue_delivery_name_more", "string!");
            this.RequireColumn("request_issue", "request_issue_delivery_addr_street", "string!");
            this.RequireColumn("request_issue", "request_issue_delivery_addr_street2", "string!");
            this.RequireColumn("request_issue", "request_issue_delivery_addr_zip", "string!");
            this.RequireColumn("request_issue", "request_issue_delivery_addr_city", "string!");
            this.RequireColumn("request_issue", "request_issue_delivery_addr_country_id", "RowIdentifier");
            this.RequireColumn("request_issue", "request_issue_delivery_addr_country_state_id", "RowIdentifier");
            this.RequireColumn("request_issue", "request_issue_date_target", "string!");
            // Three numbered approval user slots are plain RowIdentifier columns with no index or
            // relation, unlike the indexed assignee, modifier and creator foreign keys.
            this.RequireColumn("request_issue", "request_issue_user_id_approval1", "RowIdentifier");
            this.RequireColumn("request_issue", "request_issue_user_id_approval2", "RowIdentifier");
            this.RequireColumn("request_issue", "request_issue_user_id_approval3", "RowIdentifier");

            ////////////////////////////////////////////
            // "request_issue_data" contains request issue data fields.
            this.RequireTable("request_issue_data");
            // Each request_issue_data row joins one issue to one request_field through two related
            // foreign keys. The single "string!" value column holds that field's value as text
            // whatever request_field_type says.
            this.RequireForeignKey("request_issue_data", "request_issue_data_request_issue_id");
            this.RequireRelation("request_issue_data", "request_issue_data_request_issue_id", "request_issue");
            this.RequireForeignKey("request_issue_data", "request_issue_data_request_field_id");
            this.RequireRelation("request_issue_data", "request_issue_data_request_field_id", "request_field");
            this.RequireColumn("request_issue_data", "request_issue_data_value", "string!");

            ////////////////////////////////////////////
            // "request_field" contains information about request fields.
            this.RequireTable("request_field");
            // The two transform settings name request rules by code in text columns. No relation
            // ties a rule code to any table in this file.
            this.RequireColumn("request_field", "request_field_source_transform_row_request_rule_code", "string!");
            this.RequireColumn("request_field", "request_field_source_transform_label_request_rule_code", "string!");
            this.RequireColumn("request_field", "request_field_title", "string!");
            this.RequireColumn("request_field", "request_field_name", "string!");
            this.RequireColumn("request_field", "request_field_type", "string!");
            // Up to four source strings per field are allowed (source, source2, source3, source4).
            // A fifth would need a new column.
            this.RequireColumn("request_field", "request_field_source", "string!");
            this.RequireColumn("request_field", "request_field_source2", "string!");
            this.RequireColumn("request_field", "request_field_source3", "string!");
            this.RequireColumn("request_field", "request_field_source4", "string!");
            // These per-field switches are all "uint". They cover app cell layout, whether the
            // field marks watchers or the assignee, and whether it is stored in the database.
            this.RequireColumn("request_field", "request_field_use_app_cell_layout", "uint");
            this.RequireColumn("request_field", "request_field_is_watcher", "uint");
            this.RequireColumn("request_field", "request_field_is_assignee", "uint");
            this.RequireColumn("request_field", "request_field_helptext", "string!");
            this.RequireColumn("request_field", "request_field_in_database", "uint");
            // Six uint flags choose which parts (field, formdata, issue, shop, status,
            // lifecycleevent) go into a cache key. Each is a separate column, so adding a part
            // means adding a column here.
            this.RequireColumn("request_field", "request_field_cachekey_include_field", "uint");
            this.RequireColumn("request_field", "request_field_cachekey_include_formdata", "uint");
            this.RequireColumn("request_field", "request_field_cachekey_include_issue", "uint");
            this.RequireColumn("request_field", "request_field_cachekey_include_shop", "uint");
            this.RequireColumn("request_field", "request_field_cachekey_include_status", "uint");
            this.RequireColumn("request_field", "request_field_cachekey_include_lifecycleevent", "uint");
            // Four uint flags govern sharing a field's value on create and on edit, asking for
            // confirmation and allowing inconsistency. They are declared per field, not per form.
            this.RequireColumn("request_field", "request_field_is_shared_on_create", "uint");
            this.RequireColumn("request_field", "request_field_is_shared_on_edit", "uint");
            this.RequireColumn("request_field", "request_field_is_shared_ask_confirmation", "uint");
            this.RequireColumn("request_field", "request_field_is_shared_allow_inconsistency", "uint");
            // The barcode scanner switch is paired with a text code naming the row lookup it uses.
            this.RequireColumn("request_field", "request_field_has_barcode_scanner", "uint");
            this.RequireColumn("request_field", "request_field_barcode_scanner_getrow_code", "string!");

            ////////////////////////////////////////////
            // All possible "form" ("dialog" or "screen" or "view") definitions for rendering in the App are
            // defined here.
            this.RequireTable("request_form");
            // The form table declares only a title. Its structure comes from the other tables that
            // relate back to request_form: request_form_data, request_form_block,
            // request_form_tab, request_status and request_transition.
            this.RequireColumn("request_form", "request_form_title", "string!");

            ////////////////////////////////////////////
            // "request_form_data" contains which request_fields are rendered on which form.
            this.RequireTable("request_form_data");
            // A placement row carries four related foreign keys: form, field, tab and block. The
            // tab and block targets get their RequireTable calls further down in this constructor.
            this.RequireForeignKey("request_form_data", "request_form_data_request_form_id");
            this.RequireRelation("request_form_data", "request_form_data_request_form_id", "request_form");
            this.RequireForeignKey("request_form_data", "request_form_data_request_field_id");
            this.RequireRelation("request_form_data", "request_form_data_request_field_id", "request_field");
            this.RequireForeignKey("request_form_data", "request_form_data_request_form_tab_id");
            this.RequireRelation("request_form_data", "request_form_data_request_form_tab_id", "request_form_tab");
            this.RequireForeignKey("request_form_data", "request_form_data_request_form_block_id");
            this.RequireRelation("request_form_data", "request_form_data_request_form_block_id", "request_form_block");
            // Read, write, required and option-filter behaviour are each given as a request rule
            // code in text. These sit beside the uint in_app and in_web flags further down.
            this.RequireColumn("request_form_data", "request_form_data_read_request_rule_code", "string!");
            this.RequireColumn("request_form_data", "request_form_data_write_request_rule_code", "string!");
            this.RequireColumn("request_form_data", "request_form_data_required_request_rule_code", "string!");
            this.RequireColumn("request_form_data", "request_form_data_option_filter_request_rule_code", "string!");
            this.RequireColumn("request_form_data", "request_form_data_title", "string!");
            this.RequireColumn("request_form_data", "request_form_data_text", "string!");
            this.RequireColumn("request_form_data", "request_form_data_placeholder", "string!");
            // Placement order is an unsigned integer per row. The same scheme is used for block
            // and tab order.
            this.RequireColumn("request_form_data", "request_form_data_order", "uint");
            this.RequireColumn("request_form_data", "request_form_data_helptext", "string!");
            // Read, write and required are split into separate app and web flags, six uint columns
            // in all.
            this.RequireColumn("request_form_data", "request_form_data_read_in_app", "uint");
            this.RequireColumn("request_form_data", "request_form_data_write_in_app", "uint");
            this.RequireColumn("request_form_data", "request_form_data_required_in_app", "uint");
            this.RequireColumn("request_form_data", "request_form_data_read_in_web", "uint");
            this.RequireColumn("request_form_data", "request_form_data_write_in_web", "uint");
            this.RequireColumn("request_form_data", "request_form_data_required_in_web", "uint");
            this.RequireColumn("request_form_data", "request_form_data_layout_show_title", "uint");
            this.RequireColumn("request_form_data", "request_form_data_has_new_entry", "uint");
            this.RequireColumn("request_form_data", "request_form_data_show_in_app_listcell", "uint");

            ////////////////////////////////////////////
            // "request_form_block" contains information about blocks which may layout together request_form_data.
            this.RequireTable("request_form_block");
            // A block relates to its form, its tab and, through
            // request_form_block_request_form_block_id, to another row of request_form_block
            // itself.
            this.RequireForeignKey("request_form_block", "request_form_block_request_form_id");
            this.RequireRelation("request_form_block", "request_form_block_request_form_id", "request_form");
            this.RequireForeignKey("request_form_block", "request_form_block_request_form_tab_id");
            this.RequireRelation("request_form_block", "request_form_block_request_form_tab_id", "request_form_tab");
            this.RequireForeignKey("request_form_block", "request_form_block_request_form_block_id");
            // This relation's target is the table being declared, so a block can reference another
            // block in the same table.
            this.RequireRelation("request_form_block", "request_form_block_request_form_block_id", "request_form_block");
            this.RequireColumn("request_form_block", "request_form_block_read_request_rule_code", "string!");
            this.RequireColumn("request_form_block", "request_form_block_write_request_rule_code", "string!");
            this.RequireColumn("request_form_block", "request_form_block_name", "string!");
            this.RequireColumn("request_form_block", "request_form_block_title", "string!");
            // show_title, has_border and order are uint columns that control the block's own
            // presentation.
            this.RequireColumn("request_form_block", "request_form_block_show_title", "uint");
            this.RequireColumn("request_form_block", "request_form_block_has_border", "uint");
            this.RequireColumn("request_form_block", "request_form_block_order", "uint");

            ////////////////////////////////////////////
            // "request_form_tab" contains tabs for the form.
            this.RequireTable("request_form_tab");
            // A tab belongs to one form through a related foreign key. Placements and blocks
            // reference tabs from their own tables.
            this.RequireForeignKey("request_form_tab", "request_form_tab_request_form_id");
            this.RequireRelation("request_form_tab", "request_form_tab_request_form_id", "request_form");
            this.RequireColumn("request_form_tab", "request_form_tab_name", "string!");
            this.RequireColumn("request_form_tab", "request_form_tab_title", "string!");
            this.RequireColumn("request_form_tab", "request_form_tab_order", "uint");
            // Tabs carry read and write rule codes and four in_app/in_web read/write flags. Unlike
            // request_form_data, they have no required code and no required flags.
            this.RequireColumn("request_form_tab", "request_form_tab_read_request_rule_code", "string!");
            this.RequireColumn("request_form_tab", "request_form_tab_write_request_rule_code", "string!");
            this.RequireColumn("request_form_tab", "request_form_tab_read_in_app", "uint");
            this.RequireColumn("request_form_tab", "request_form_tab_write_in_app", "uint");
            this.RequireColumn("request_form_tab", "request_form_tab_read_in_web", "uint");
            this.RequireColumn("request_form_tab", "request_form_tab_write_in_web", "uint");

            ////////////////////////////////////////////
            // "request_list_type_issue" is a list of request types. A request type defines different parameters of
            // requests, including columns in the list.
            this.RequireTable("request_list_type_issue");

            ////////////////////////////////////////////
            // Generic columns
            this.RequireColumn("request_list_type_issue", "request_type_issue_title", "string!");
            // The table is named request_list_type_issue, but its columns use the prefix
            // "request_type_issue_". Foreign keys elsewhere, such as
            // request_status_request_type_issue_id, follow that column prefix and are related to
            // this table by name.
            this.RequireColumn("request_list_type_issue", "request_type_issue_name", "string!");

            ////////////////////////////////////////////
            // What does this request type have?
            this.RequireColumn("request_list_type_issue", "request_type_issue_has_title", "uint");
            // The six "has" switches are uint columns that turn parts of a request type on or off:
            // title, description, assignee, comments, photos and group.
            this.RequireColumn("request_list_type_issue", "request_type_issue_has_description", "uint");
            this.RequireColumn("request_list_type_issue", "request_type_issue_has_assignee", "uint");
            this.RequireColumn("request_list_type_issue", "request_type_issue_has_comments", "uint");
            this.RequireColumn("request_list_type_issue", "request_type_issue_has_photos", "uint");
            this.RequireColumn("request_list_type_issue", "request_type_issue_has_group", "uint");
            this.RequireColumn("request_list_type_issue", "request_type_issue_is_todo_code", "string!");
            this.RequireColumn("request_list_type_issue", "request_type_issue_visible_in_app_code", "string!");
            this.RequireColumn("request_list_type_issue", "request_type_issue_read_request_rule_code", "string!");
            this.RequireColumn("request_list_type_issue", "request_type_issue_write_request_rule_code", "string!");
            this.RequireColumn("request_list_type_issue", "request_type_issue_create_request_rule_code", "string!");
            this.RequireColumn("request_list_type_issue", "request_type_issue_users_assignee_rule_code", "string!");
            this.RequireColumn("request_list_type_issue", "request_type_issue_users_watcher_rule_code", "string!");

            ////////////////////////////////////////////
            // Texts
            this.RequireColumn("request_list_type_issue", "request_type_issue_text_shared_fields_create_another", "string!");
            // Thirteen text columns hold per-type wording, including singular and plural labels
            // for issues and groups and the shared-fields prompts. Each request type can therefore
            // carry its own texts.
            this.RequireColumn("request_list_type_issue", "request_type_issue_text_shared_fields_confirm_copy", "string!");
            this.RequireColumn("request_list_type_issue", "request_type_issue_text_shared_fields_list_header", "string!");
            this.RequireColumn("request_list_type_issue", "request_type_issue_text_issue_label", "string!");
            this.RequireColumn("request_list_type_issue", "request_type_issue_text_issue_group_label", "string!");
            this.RequireColumn("request_list_type_issue", "request_type_issue_text_issue", "string!");
            this.RequireColumn("request_list_type_issue", "request_type_issue_text_issue_group", "string!");
            this.RequireColumn("request_list_type_issue", "request_type_issue_text_issues", "string!");
            this.RequireColumn("request_list_type_issue", "request_type_issue_text_issue_groups", "string!");
            this.RequireColumn("request_list_type_issue", "request_type_issue_text_issue_in_issue_group", "string!");
            this.RequireColumn("request_list_type_issue", "request_type_issue_text_issues_in_issue_group", "string!");
            this.RequireColumn("request_list_type_issue", "request_type_issue_text_new_issue", "string!");
            this.RequireColumn("request_list_type_issue", "request_type_issue_text_no_issues_found", "string!");

            ////////////////////////////////////////////
            // "request_status" contains information about request statuses (types of status).
            this.RequireTable("request_status");
            // A status belongs to a request type and names a form, with both keys related.
            // Statuses therefore appear to be defined per type.
            this.RequireForeignKey("request_status", "request_status_request_type_issue_id");
            this.RequireRelation("request_status", "request_status_request_type_issue_id", "request_list_type_issue");
            this.RequireForeignKey("request_status", "request_status_request_form_id");
            this.RequireRelation("request_status", "request_status_request_form_id", "request_form");
            this.RequireColumn("request_status", "request_status_title", "string!");
            this.RequireColumn("request_status", "request_status_title_request_rule_code", "string!");
            this.RequireColumn("request_status", "request_status_name", "string!");
            this.RequireColumn("request_status", "request_status_type", "string!");
            // is_first_status is a plain uint per row. How many statuses of a type carry it is
            // left to the stored data.
            this.RequireColumn("request_status", "request_status_is_first_status", "uint");
            this.RequireColumn("request_status", "request_status_is_actions_editable", "uint");
            this.RequireColumn("request_status", "request_status_is_todo_code", "string!");
            this.RequireColumn("request_status", "request_status_visible_in_app_code", "string!");
            this.RequireColumn("request_status", "request_status_read_request_rule_code", "string!");
            this.RequireColumn("request_status", "request_status_write_request_rule_code", "string!");

            ////////////////////////////////////////////
            // "request_transition" contains information about request transitions. This is when a request issue is
            // moved to another request status (types of status).
            this.RequireTable("request_transition");
            // The source status and the two target statuses (ok and notok) are foreign keys
            // without RequireRelation. The type and form keys on the same table do get relations.
            this.RequireForeignKey("request_transition", "request_transition_source_request_status_id");
            this.RequireForeignKey("request_transition", "request_transition_target_request_status_id_ok");
            this.RequireForeignKey("request_transition", "request_transition_target_request_status_id_notok");
            this.RequireForeignKey("request_transition", "request_transition_request_type_issue_id");
            this.RequireRelation("request_transition", "request_transition_request_type_issue_id", "request_list_type_issue");
            this.RequireForeignKey("request_transition", "request_transition_request_form_id");
            this.RequireRelation("request_transition", "request_transition_request_form_id", "request_form");
            // A transition names a rule code that governs its use, a type, button and confirm
            // texts, and an approval email and view, all as "string!" columns.
            this.RequireColumn("request_transition", "request_transition_use_request_rule_code", "string!");
            this.RequireColumn("request_transition", "request_transition_type", "string!");
            this.RequireColumn("request_transition", "request_transition_button_text", "string!");
            this.RequireColumn("request_transition", "request_transition_confirm_text", "string!");
            this.RequireColumn("request_transition", "request_transition_approval_email", "string!");
            this.RequireColumn("request_transition", "request_transition_approval_view", "string!");
            // use_in_app, affects_entire_group and use_required_checks are uint flags.
            // affects_entire_group pairs with the issue's group key on request_issue.
            this.RequireColumn("request_transition", "request_transition_use_in_app", "uint");
            this.RequireColumn("request_transition", "request_transition_affects_entire_group", "uint");
            this.RequireColumn("request_transition", "request_transition_use_required_checks", "uint");

            ////////////////////////////////////////////
            // "request_comment" contains information about request comments.
            this.RequireTable("request_comment");
            // A comment relates to its issue, to a user and to a request_field. Comments can
            // therefore be attached to a specific field as well as to the issue.
            this.RequireForeignKey("request_comment", "request_comment_request_issue_id");
            this.RequireRelation("request_comment", "request_comment_request_issue_id", "request_issue");
            this.RequireForeignKey("request_comment", "request_comment_user_id");
            this.RequireRelation("request_comment", "request_comment_user_id", "user");
            this.RequireForeignKey("request_comment", "request_comment_request_field_id");
            this.RequireRelation("request_comment", "request_comment_request_field_id", "request_field");
            this.RequireColumn("request_comment", "request_comment_text", "string!");
            // Created and modified times are UnixTimestamp columns, matching the time columns on
            // request_issue.
            this.RequireColumn("request_comment", "request_comment_time_created", "UnixTimestamp");
            this.RequireColumn("request_comment", "request_comment_time_modified", "UnixTimestamp");

            ////////////////////////////////////////////
            // "request_file" contains information about files attached to request issues.
            this.RequireTable("request_file");
            // A file relates to an issue, an action, a field and a user. The request_action target
            // is declared with RequireTable only further down.
            this.RequireForeignKey("request_file", "request_file_request_issue_id");
            this.RequireRelation("request_file", "request_file_request_issue_id", "request_issue");
            this.RequireForeignKey("request_file", "request_file_request_action_id");
            this.RequireRelation("request_file", "request_file_request_action_id", "request_action");
            this.RequireForeignKey("request_file", "request_file_request_field_id");
            this.RequireRelation("request_file", "request_file_request_field_id", "request_field");
            this.RequireForeignKey("request_file", "request_file_user_id");
            this.RequireRelation("request_file", "request_file_user_id", "user");
            // The file is referred to by a guid held as text, alongside a free text column and the
            // creation time.
            this.RequireColumn("request_file", "request_file_file_guid", "string!");
            this.RequireColumn("request_file", "request_file_text", "string!");
            this.RequireColumn("request_file", "request_file_time_created", "UnixTimestamp");

            ////////////////////////////////////////////
            // "request_filter" contains a list of filters which may be used for filtering request issue lists.
            this.RequireTable("request_filter");
            // Filters belong to a request type through a related key. Each filter carries a title,
            // a name and a code, all stored as text.
            this.RequireForeignKey("request_filter", "request_filter_request_type_issue_id");
            this.RequireRelation("request_filter", "request_filter_request_type_issue_id", "request_list_type_issue");
            this.RequireColumn("request_filter", "request_filter_title", "string!");
            this.RequireColumn("request_filter", "request_filter_name", "string!");
            this.RequireColumn("request_filter", "request_filter_code", "string!");

            ////////////////////////////////////////////
            // "request_user" contains information about users having requests as a feature.
            this.RequireTable("request_user");
            // A request_user row relates to a "user" row and adds one uint notification switch.
            this.RequireForeignKey("request_user", "request_user_user_id");
            this.RequireRelation("request_user", "request_user_user_id", "user");
            this.RequireColumn("request_user", "request_user_has_request_notifications", "uint");

            ////////////////////////////////////////////
            // "request_watcher" contains information about watchers for request issues.
            this.RequireTable("request_watcher");
            this.RequireForeignKey("request_watcher", "request_watcher_request_issue_id");
            this.RequireRelation("request_watcher", "request_watcher_request_issue_id", "request_issue");
            this.RequireForeignKey("request_watcher", "request_watcher_user_id");
            this.RequireRelation("request_watcher", "request_watcher_user_id", "user");
            // A watcher row has an explicit is_watching uint flag next to its creation time.
            // Whether someone watches can therefore be recorded as off without removing the row.
            this.RequireColumn("request_watcher", "request_watcher_is_watching", "uint");
            this.RequireColumn("request_watcher", "request_watcher_time_created", "UnixTimestamp");

            ////////////////////////////////////////////
            // "request_action" contains actions performed by a user in the app, in relation to a request issue.
            this.RequireTable("request_action");
            // Only the shop key on request_action is indexed. The user, issue, survey, survey
            // action, type, ticket type and ticket issue keys are related but declared without
            // RequireIndex.Yes.
            this.RequireForeignKey("request_action", "request_action_shop_id", RequireIndex.Yes);
            this.RequireRelation("request_action", "request_action_shop_id", "shop");
            this.RequireForeignKey("request_action", "request_action_user_id");
            this.RequireRelation("request_action", "request_action_user_id", "user");
            this.RequireForeignKey("request_action", "request_action_request_issue_id");
            this.RequireRelation("request_action", "request_action_request_issue_id", "request_issue");
            this.RequireForeignKey("request_action", "request_action_fms_survey_id");
            this.RequireRelation("request_action", "request_action_fms_survey_id", "fms_survey");
            this.RequireForeignKey("request_action", "request_action_fms_survey_action_id");
            this.RequireRelation("request_action", "request_action_fms_survey_action_id", "fms_survey_action");
            this.RequireForeignKey("request_action", "request_action_type_postool_id");
            this.RequireRelation("request_action", "request_action_type_postool_id", "list_type_postool");
            this.RequireForeignKey("request_action", "request_action_type_product_id");
            this.RequireRelation("request_action", "request_action_type_product_id", "list_type_product");
            this.RequireForeignKey("request_action", "request_action_type_material_id");
            this.RequireRelation("request_action", "request_action_type_material_id", "list_type_material");
            // Actions can point at a ticket type and a ticket issue through related keys. Their
            // targets, ticket_list_type_issue and ticket_issue, are not declared in this
            // constructor.
            this.RequireForeignKey("request_action", "request_action_ticket_type_issue_id");
            this.RequireRelation("request_action", "request_action_ticket_type_issue_id", "ticket_list_type_issue");
            this.RequireForeignKey("request_action", "request_action_ticket_issue_id");
            this.RequireRelation("request_action", "request_action_ticket_issue_id", "ticket_issue");
            // The edit time is a timestamp. The user name is stored as text on the action itself,
            // alongside the related user key.
            this.RequireColumn("request_action", "request_action_time_edit", "UnixTimestamp");
            this.RequireColumn("request_action", "request_action_user_name", "string!");
            this.RequireColumn("request_action", "request_action_title", "string!");
            this.RequireColumn("request_action", "request_action_command", "string!");
            this.RequireColumn("request_action", "request_action_comment", "string!");
            // The singular request_action_file_guid here and the plural request_action_file_guids
            // further down are both "string!" columns. An action can store one guid and also a
            // text holding several.
            this.RequireColumn("request_action", "request_action_file_guid", "string!");
            this.RequireColumn("request_action", "request_action_group", "string!");
            this.RequireColumn("request_action", "request_action_type", "string!");
            this.RequireColumn("request_action", "request_action_status", "string!");
            this.RequireColumn("request_action", "request_action_comment_is_required", "uint");
            this.RequireColumn("request_action", "request_action_photo_is_required", "uint");
            // Latitude and longitude are non-nullable doubles, unlike the nullable "double?" cost
            // columns on request_issue.
            this.RequireColumn("request_action", "request_action_geo_lat", "double");
            this.RequireColumn("request_action", "request_action_geo_lng", "double");
            // The statuses to set on an ok or notok outcome are plain RowIdentifier columns.
            // request_transition declares its ok and notok target statuses as foreign keys
            // instead.
            this.RequireColumn("request_action", "request_action_set_request_status_id_if_ok", "RowIdentifier");
            this.RequireColumn("request_action", "request_action_set_request_status_id_if_notok", "RowIdentifier");
            // attempt and index are signed "int" columns. Elsewhere in the file, counters and
            // orders are "uint".
            this.RequireColumn("request_action", "request_action_attempt", "int");
            this.RequireColumn("request_action", "request_action_index", "int");
            this.RequireColumn("request_action", "request_action_file_guids", "string!");
            // is_required is a uint flag next to the comment_is_required and photo_is_required
            // flags above.
            this.RequireColumn("request_action", "request_action_is_required", "uint");

            ////////////////////////////////////////////
            // OrderLimit containers
            this.RequireTable("request_orderlimit_group");
            // An order-limit group holds a name, a table name and its entity ids together in one
            // text column, rather than as one row per entity.
            this.RequireColumn("request_orderlimit_group", "request_orderlimit_group_name", "string!");
            this.RequireColumn("request_orderlimit_group", "request_orderlimit_group_table_name", "string!");
            this.RequireColumn("request_orderlimit_group", "request_orderlimit_group_entity_ids", "string!");

            ////////////////////////////////////////////
            // OrderLimit rules
            this.RequireTable("request_orderlimit_rule");

            ////////////////////////////////////////////
            // Params
            this.RequireColumn("request_orderlimit_rule", "request_orderlimit_rule_order", "uint");
            // Rules carry an order and an importance, both uint, plus a rule text and a table
            // name. The match and effect columns that follow are all text.
            this.RequireColumn("request_orderlimit_rule", "request_orderlimit_rule_importance", "uint");
            this.RequireColumn("request_orderlimit_rule", "request_orderlimit_rule_rule", "string!");
            this.RequireColumn("request_orderlimit_rule", "request_orderlimit_rule_table_name", "string!");

            ////////////////////////////////////////////
            // User params
            this.RequireColumn("request_orderlimit_rule", "request_orderlimit_rule_user_company", "string!");
            // The user match criteria (company, role, division, sub-division, cluster) are
            // "string!" columns, including the id-named ones.
            this.RequireColumn("request_orderlimit_rule", "request_orderlimit_rule_user_role", "string!");
            this.RequireColumn("request_orderlimit_rule", "request_orderlimit_rule_user_division_id", "string!");
            this.RequireColumn("request_orderlimit_rule", "request_orderlimit_rule_user_division_sub_id", "string!");
            this.RequireColumn("request_orderlimit_rule", "request_orderlimit_rule_user_division_cluster_id", "string!");

            ////////////////////////////////////////////
            // Shop params
            this.RequireColumn("request_orderlimit_rule", "request_orderlimit_rule_shop_account_id", "string!");
            // The shop match criteria store ids, names, channels, external ids and address parts
            // as text, not as RowIdentifier. None of them is a relation to "shop".
            this.RequireColumn("request_orderlimit_rule", "request_orderlimit_rule_shop_criteria", "string!");
            this.RequireColumn("request_orderlimit_rule", "request_orderlimit_rule_shop_channel", "string!");
            this.RequireColumn("request_orderlimit_rule", "request_orderlimit_rule_shop_channel_cluster", "string!");
            this.RequireColumn("request_orderlimit_rule", "request_orderlimit_rule_shop_detail_channel", "string!");
            this.RequireColumn("request_orderlimit_rule", "request_orderlimit_rule_shop_name", "string!");
            this.RequireColumn("request_orderlimit_rule", "request_orderlimit_rule_shop_name_short", "string!");
            this.RequireColumn("request_orderlimit_rule", "request_orderlimit_rule_shop_id", "string!");
            this.RequireColumn("request_orderlimit_rule", "request_orderlimit_rule_shop_ext_id1", "string!");
            this.RequireColumn("request_orderlimit_rule", "request_orderlimit_rule_shop_ext_id2", "string!");
            this.RequireColumn("request_orderlimit_rule", "request_orderlimit_rule_shop_ext_id3", "string!");
            this.RequireColumn("request_orderlimit_rule", "request_orderlimit_rule_shop_addr_zip", "string!");
            this.RequireColumn("request_orderlimit_rule", "request_orderlimit_rule_shop_addr_city", "string!");
            this.RequireColumn("request_orderlimit_rule", "request_orderlimit_rule_shop_addr_country_id", "string!");
            // Four generic shop parameter slots are available. A fifth would need a new column.
            this.RequireColumn("request_orderlimit_rule", "request_orderlimit_rule_shop_param1", "string!");
            this.RequireColumn("request_orderlimit_rule", "request_orderlimit_rule_shop_param2", "string!");
            this.RequireColumn("request_orderlimit_rule", "request_orderlimit_rule_shop_param3", "string!");
            this.RequireColumn("request_orderlimit_rule", "request_orderlimit_rule_shop_param4", "string!");

            ////////////////////////////////////////////
            // Postool params
            this.RequireColumn("request_orderlimit_rule", "request_orderlimit_rule_type_postool_layout_id", "string!");
            // Two postool criteria, a layout id and a layout group, are both text.
            this.RequireColumn("request_orderlimit_rule", "request_orderlimit_rule_postool_layout_group", "string!");

            ////////////////////////////////////////////
            // Entity params
            this.RequireColumn("request_orderlimit_rule", "request_orderlimit_rule_entity_id", "string!");
            // The entity criteria (id, group, type, generation, title, family and its cluster and
            // sub, division) are text columns matched against an entity.
            this.RequireColumn("request_orderlimit_rule", "request_orderlimit_rule_entity_group", "string!");
            this.RequireColumn("request_orderlimit_rule", "request_orderlimit_rule_entity_type", "string!");
            this.RequireColumn("request_orderlimit_rule", "request_orderlimit_rule_entity_generation", "string!");
            this.RequireColumn("request_orderlimit_rule", "request_orderlimit_rule_entity_title", "string!");
            this.RequireColumn("request_orderlimit_rule", "request_orderlimit_rule_entity_family", "string!");
            this.RequireColumn("request_orderlimit_rule", "request_orderlimit_rule_entity_family_cluster", "string!");
            this.RequireColumn("request_orderlimit_rule", "request_orderlimit_rule_entity_family_sub", "string!");
            this.RequireColumn("request_orderlimit_rule", "request_orderlimit_rule_entity_division_id", "string!");
            // The amount condition is split into an operator column and a parameter column, both
            // text. The last column after this block names the request rule code that sets the
            // rule's effect.
            this.RequireColumn("request_orderlimit_rule", "request_orderlimit_rule_entity_amount_operator", "string!");
            this.RequireColumn("request_orderlimit_rule", "request_orderlimit_rule_entity_amount_param", "string!");

            ////////////////////////////////////////////
            // Rule for what should happen
            this.RequireColumn("request_orderlimit_rule", "request_orderlimit_rule_request_rule_code", "string!");
        }
    }
}
