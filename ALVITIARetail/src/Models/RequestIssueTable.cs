/*
 * Describes the request_issue table for the schema layer: the constructor names the table, links
 * it to RequestIssueModel and registers each column with the type its values are stored as. The
 * column types fall into a few groups. RowIdentifier is used for the id columns and UnixTimestamp
 * for most times and dates. String holds free text and codes, uint holds numeric fields such as
 * duration and is_finished, and nullable double or int is used where a column may hold no value.
 */
using ALVITIA.Standard;
using ALVITIA.DatabaseSchema;

namespace ALVITIA.Models
{
    /// <summary>
    /// This table manages request issues.
    /// </summary>
    public sealed class RequestIssueTable : Table
    {
        /// <summary>
        /// Each AddMapping call registers one column name with its value type. A column left out
        /// here is not registered for the table, and because the names are plain strings, the
        /// compiler does not catch a typo.
        /// </summary>
        public RequestIssueTable() : base("request_issue",typeof(RequestIssueModel))
        {
            // These first three entries break from the name order followed by the rest of the
            // list. The leading underscore on the first one also sets it apart from the
            // request_issue_ prefix that every other column carries.
            AddMapping("_is_not_yet_explicitly_saved", typeof(uint));
            AddMapping("request_issue_was_downloaded", typeof(uint));
            AddMapping("request_issue_needs_syncing", typeof(uint));
            AddMapping("request_issue_action_status_delivery", typeof(string));
            AddMapping("request_issue_action_status_done", typeof(string));
            AddMapping("request_issue_action_status_drive", typeof(string));
            AddMapping("request_issue_action_status_photo", typeof(string));
            AddMapping("request_issue_action_status_pickup", typeof(string));
            AddMapping("request_issue_action_status_text", typeof(string));
            // Each action has a status string and a matching timestamp, and the two sets list the
            // same six actions: delivery, done, drive, photo, pickup and text.
            AddMapping("request_issue_action_time_delivery", typeof(UnixTimestamp));
            AddMapping("request_issue_action_time_done", typeof(UnixTimestamp));
            AddMapping("request_issue_action_time_drive", typeof(UnixTimestamp));
            AddMapping("request_issue_action_time_photo", typeof(UnixTimestamp));
            AddMapping("request_issue_action_time_pickup", typeof(UnixTimestamp));
            AddMapping("request_issue_action_time_text", typeof(UnixTimestamp));
            AddMapping("request_issue_budget", typeof(string));
            AddMapping("request_issue_check", typeof(uint));
            AddMapping("request_issue_check_date", typeof(UnixTimestamp));
            AddMapping("request_issue_checkin_time", typeof(UnixTimestamp));
            AddMapping("request_issue_checkout_time", typeof(UnixTimestamp));
            AddMapping("request_issue_cost_center", typeof(string));
            // Both cost amounts are nullable doubles, so having no value is distinct from zero.
            // Each amount has its own uint entry just below, with approved in its name.
            AddMapping("request_issue_costs", typeof(double?));
            AddMapping("request_issue_costs_external", typeof(double?));
            AddMapping("request_issue_costs_external_is_approved", typeof(uint));
            AddMapping("request_issue_costs_is_approved", typeof(uint));
            // Unlike date_finished and date_load, which use UnixTimestamp, date_estimated and
            // date_target are stored as strings, so code reading them as dates has to convert them
            // first.
            AddMapping("request_issue_date_estimated", typeof(string));
            AddMapping("request_issue_date_finished", typeof(UnixTimestamp));
            AddMapping("request_issue_date_load", typeof(UnixTimestamp));
            AddMapping("request_issue_date_target", typeof(string));
            AddMapping("request_issue_delivery_addr_city", typeof(string));
            AddMapping("request_issue_delivery_addr_country_id", typeof(RowIdentifier));
            AddMapping("request_issue_delivery_addr_country_state_id", typeof(RowIdentifier));
            AddMapping("request_issue_delivery_addr_street", typeof(string));
            AddMapping("request_issue_delivery_addr_street2", typeof(string));
            AddMapping("request_issue_delivery_addr_zip", typeof(string));
            AddMapping("request_issue_delivery_company_id", typeof(RowIdentifier));
            AddMapping("request_issue_delivery_name", typeof(string));
            AddMapping("request_issue_delivery_name_more", typeof(string));
            AddMapping("request_issue_delivery_type", typeof(string));
            AddMapping("request_issue_delivery_user_address_id", typeof(RowIdentifier));
            AddMapping("request_issue_description", typeof(string));
            AddMapping("request_issue_dfd_order_id", typeof(string));
            // This is one of eight mappings that pass true as a third argument; the others are the
            // tour guid, planned user, group, shop, assignee, creator and modifier columns.
            AddMapping("request_issue_division_id", typeof(RowIdentifier), true);
            AddMapping("request_issue_duration", typeof(uint));
            AddMapping("request_issue_extrabilling", typeof(string));
            AddMapping("request_issue_is_finished", typeof(uint));
            AddMapping("request_issue_is_print", typeof(uint));
            AddMapping("request_issue_material_required", typeof(string));
            AddMapping("request_issue_pickup_company_id", typeof(RowIdentifier));
            AddMapping("request_issue_pickup_type", typeof(string));
            AddMapping("request_issue_planned_date", typeof(UnixTimestamp));
            // Tour day and index are nullable ints, while the tour guid between them is a string.
            AddMapping("request_issue_planned_tourplanner_tour_day", typeof(int?));
            AddMapping("request_issue_planned_tourplanner_tour_guid", typeof(string), true);
            AddMapping("request_issue_planned_tourplanner_tour_index", typeof(int?));
            AddMapping("request_issue_planned_user_id", typeof(RowIdentifier), true);
            AddMapping("request_issue_postool_condition1", typeof(string));
            // Postool and product references each come in four numbered slots, with four matching
            // type_ slots further down; only postool slot 1 has a condition string.
            AddMapping("request_issue_postool_id1", typeof(RowIdentifier));
            AddMapping("request_issue_postool_id2", typeof(RowIdentifier));
            AddMapping("request_issue_postool_id3", typeof(RowIdentifier));
            AddMapping("request_issue_postool_id4", typeof(RowIdentifier));
            AddMapping("request_issue_preparation_company_id", typeof(RowIdentifier));
            AddMapping("request_issue_priority", typeof(string));
            AddMapping("request_issue_product_id1", typeof(RowIdentifier));
            AddMapping("request_issue_product_id2", typeof(RowIdentifier));
            AddMapping("request_issue_product_id3", typeof(RowIdentifier));
            AddMapping("request_issue_product_id4", typeof(RowIdentifier));
            AddMapping("request_issue_provider", typeof(string));
            // Holds a RowIdentifier in the column whose name refers to request_issue_group, the
            // table mapped by RequestIssueGroupTable.
            AddMapping("request_issue_request_issue_group_id", typeof(RowIdentifier), true);
            AddMapping("request_issue_request_status_id", typeof(RowIdentifier));
            AddMapping("request_issue_resolution", typeof(string));
            AddMapping("request_issue_review_dfd", typeof(string));
            AddMapping("request_issue_shop_contact_id", typeof(RowIdentifier));
            AddMapping("request_issue_shop_id", typeof(RowIdentifier), true);
            // The source is recorded as a table name string beside an entity RowIdentifier, so the
            // id alone does not say which table it belongs to.
            AddMapping("request_issue_source_entity_id", typeof(RowIdentifier));
            AddMapping("request_issue_source_table", typeof(string));
            AddMapping("request_issue_target_shop_id", typeof(RowIdentifier));
            // The time_ entries from accepted to resolved all use UnixTimestamp.
            AddMapping("request_issue_time_accepted", typeof(UnixTimestamp));
            AddMapping("request_issue_time_approved", typeof(UnixTimestamp));
            AddMapping("request_issue_time_assigned", typeof(UnixTimestamp));
            AddMapping("request_issue_time_closed", typeof(UnixTimestamp));
            AddMapping("request_issue_time_created", typeof(UnixTimestamp));
            AddMapping("request_issue_time_declined", typeof(UnixTimestamp));
            AddMapping("request_issue_time_modified", typeof(UnixTimestamp));
            AddMapping("request_issue_time_open", typeof(UnixTimestamp));
            AddMapping("request_issue_time_progress", typeof(UnixTimestamp));
            AddMapping("request_issue_time_reopened", typeof(UnixTimestamp));
            AddMapping("request_issue_time_resolved", typeof(UnixTimestamp));
            AddMapping("request_issue_title", typeof(string));
            AddMapping("request_issue_type_postool_id1", typeof(RowIdentifier));
            AddMapping("request_issue_type_postool_id2", typeof(RowIdentifier));
            AddMapping("request_issue_type_postool_id3", typeof(RowIdentifier));
            AddMapping("request_issue_type_postool_id4", typeof(RowIdentifier));
            AddMapping("request_issue_type_product_id1", typeof(RowIdentifier));
            AddMapping("request_issue_type_product_id2", typeof(RowIdentifier));
            AddMapping("request_issue_type_product_id3", typeof(RowIdentifier));
            AddMapping("request_issue_type_product_id4", typeof(RowIdentifier));
            // Approval users have three numbered RowIdentifier slots.
            AddMapping("request_issue_user_id_approval1", typeof(RowIdentifier));
            AddMapping("request_issue_user_id_approval2", typeof(RowIdentifier));
            AddMapping("request_issue_user_id_approval3", typeof(RowIdentifier));
            AddMapping("request_issue_user_id_assignee", typeof(RowIdentifier), true);
            AddMapping("request_issue_user_id_creator", typeof(RowIdentifier), true);
            AddMapping("request_issue_user_id_modifier", typeof(RowIdentifier), true);
        }
    }
}
