/*
 * Declares the column schema of the ticket_issue table and binds it to TicketIssueModel; the
 * constructor's list of column registrations is its only code. Each AddMapping call pairs a column
 * name with the type its values take, and the comments group the columns by topic. Foreign keys
 * are RowIdentifier, most points in time are UnixTimestamp, yes/no flags are uint and free text is
 * string. Eight columns pass isNullAllowed: true, and the rest take AddMapping's default.
 */
using System.Linq;

using Newtonsoft.Json;

using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;

namespace ALVITIA.Models
{
    public sealed class TicketIssueTable : Table
    {
        public TicketIssueTable() : base("ticket_issue", typeof(TicketIssueModel))
        {
            // Association
            AddMapping("ticket_issue_description", typeof(string));

            // Administrative data
            AddMapping("ticket_issue_time_created", typeof(UnixTimestamp));
            // Creator and modifier ids may be null, unlike their UnixTimestamp partners, which use
            // AddMapping's default nullability.
            AddMapping("ticket_issue_user_id_creator", typeof(RowIdentifier), isNullAllowed: true);
            AddMapping("ticket_issue_time_modified", typeof(UnixTimestamp));
            AddMapping("ticket_issue_user_id_modifier", typeof(RowIdentifier), isNullAllowed: true);
            // There is one UnixTimestamp column per state, from open through declined, accepted,
            // assigned, progress, resolved, reopened and approved to closed, so a row can hold a
            // time for each of these states at once.
            AddMapping("ticket_issue_time_open", typeof(UnixTimestamp));
            AddMapping("ticket_issue_time_declined", typeof(UnixTimestamp));
            AddMapping("ticket_issue_time_accepted", typeof(UnixTimestamp));
            AddMapping("ticket_issue_time_assigned", typeof(UnixTimestamp));
            AddMapping("ticket_issue_time_progress", typeof(UnixTimestamp));
            AddMapping("ticket_issue_time_resolved", typeof(UnixTimestamp));
            AddMapping("ticket_issue_time_reopened", typeof(UnixTimestamp));
            AddMapping("ticket_issue_time_approved", typeof(UnixTimestamp));
            AddMapping("ticket_issue_time_closed", typeof(UnixTimestamp));
            // This is the only column without the ticket_issue_ prefix, and it is stored as a uint
            // like the other flag columns in this table.
            AddMapping("_is_not_yet_explicitly_saved", typeof(uint));

            // Logistics
            AddMapping("ticket_issue_ticket_issue_group_id", typeof(RowIdentifier), isNullAllowed: true);
            AddMapping("ticket_issue_shop_id", typeof(RowIdentifier), isNullAllowed: true);
            AddMapping("ticket_issue_division_id", typeof(RowIdentifier), isNullAllowed: true);
            AddMapping("ticket_issue_cost_center", typeof(string)); //kst
            AddMapping("ticket_issue_budget", typeof(string)); //budget code
            // The status link does not pass isNullAllowed, unlike the group, shop and division
            // links above it.
            AddMapping("ticket_issue_ticket_status_id", typeof(RowIdentifier));

            // server-time IDs
            AddMapping("ticket_issue_source_entity_id", typeof(RowIdentifier));
            // The source is described by two columns, a table name as a string and a
            // RowIdentifier, with no declared type tying them together.
            AddMapping("ticket_issue_source_table", typeof(string));
            AddMapping("ticket_issue_target_shop_id", typeof(RowIdentifier));

            // Assignee may be null, so an issue can be stored before anyone is assigned.
            AddMapping("ticket_issue_user_id_assignee", typeof(RowIdentifier), isNullAllowed: true);

            // Delivery
            AddMapping("ticket_issue_delivery_name", typeof(string));
            AddMapping("ticket_issue_delivery_name_more", typeof(string));
            AddMapping("ticket_issue_delivery_addr_street", typeof(string));
            AddMapping("ticket_issue_delivery_addr_street2", typeof(string));
            AddMapping("ticket_issue_delivery_addr_zip", typeof(string));
            AddMapping("ticket_issue_delivery_addr_city", typeof(string));
            AddMapping("ticket_issue_delivery_addr_country_id", typeof(RowIdentifier));
            AddMapping("ticket_issue_delivery_addr_country_state_id", typeof(RowIdentifier));
            AddMapping("ticket_issue_shop_contact_id", typeof(RowIdentifier));
            AddMapping("ticket_issue_delivery_user_address_id", typeof(RowIdentifier));
            AddMapping("ticket_issue_delivery_company_id", typeof(RowIdentifier));
            AddMapping("ticket_issue_delivery_type", typeof(string));
            // Each action pairs a string status column with a UnixTimestamp time column; the same
            // pattern repeats for pickup, delivery, photo, done and text below.
            AddMapping("ticket_issue_action_status_drive", typeof(string)); //fahrt
            AddMapping("ticket_issue_action_time_drive", typeof(UnixTimestamp));

            // Pickup
            AddMapping("ticket_issue_pickup_company_id", typeof(RowIdentifier));
            AddMapping("ticket_issue_pickup_type", typeof(string));
            AddMapping("ticket_issue_action_status_pickup", typeof(string)); //abholung
            AddMapping("ticket_issue_action_time_pickup", typeof(UnixTimestamp));
            AddMapping("ticket_issue_action_status_delivery", typeof(string)); //lieferung akzeptiert
            AddMapping("ticket_issue_action_time_delivery", typeof(UnixTimestamp));

            // Tools & products
            AddMapping("ticket_issue_provider", typeof(string)); // provider
            // Products, tools and their types each get four fixed numbered slots, so one row can
            // reference at most four of each, and more would need new columns here.
            AddMapping("ticket_issue_product_id1", typeof(RowIdentifier));
            AddMapping("ticket_issue_product_id2", typeof(RowIdentifier));
            AddMapping("ticket_issue_product_id3", typeof(RowIdentifier));
            AddMapping("ticket_issue_product_id4", typeof(RowIdentifier));
            AddMapping("ticket_issue_postool_id1", typeof(RowIdentifier));
            AddMapping("ticket_issue_postool_id2", typeof(RowIdentifier));
            AddMapping("ticket_issue_postool_id3", typeof(RowIdentifier));
            AddMapping("ticket_issue_postool_id4", typeof(RowIdentifier));
            AddMapping("ticket_issue_type_product_id1", typeof(RowIdentifier));
            AddMapping("ticket_issue_type_product_id2", typeof(RowIdentifier));
            AddMapping("ticket_issue_type_product_id3", typeof(RowIdentifier));
            AddMapping("ticket_issue_type_product_id4", typeof(RowIdentifier));
            AddMapping("ticket_issue_type_postool_id1", typeof(RowIdentifier));
            AddMapping("ticket_issue_type_postool_id2", typeof(RowIdentifier));
            AddMapping("ticket_issue_type_postool_id3", typeof(RowIdentifier));
            AddMapping("ticket_issue_type_postool_id4", typeof(RowIdentifier));
            // Only slot 1 has a condition column; slots 2 to 4 have none.
            AddMapping("ticket_issue_postool_condition1", typeof(string));
            AddMapping("ticket_issue_material_required", typeof(string));

            // Costs
            AddMapping("ticket_issue_costs", typeof(double?));
            AddMapping("ticket_issue_costs_external", typeof(double?));
            AddMapping("ticket_issue_costs_is_approved", typeof(uint));
            AddMapping("ticket_issue_costs_external_is_approved", typeof(uint));
            // There are three numbered approver slots, each a RowIdentifier without isNullAllowed.
            AddMapping("ticket_issue_user_id_approval1", typeof(RowIdentifier));
            AddMapping("ticket_issue_user_id_approval2", typeof(RowIdentifier));
            AddMapping("ticket_issue_user_id_approval3", typeof(RowIdentifier));
            AddMapping("ticket_issue_preparation_company_id", typeof(RowIdentifier));

            // Timing
            AddMapping("ticket_issue_date_estimated", typeof(string));
            AddMapping("ticket_issue_date_load", typeof(UnixTimestamp));
            AddMapping("ticket_issue_action_status_photo", typeof(string));
            AddMapping("ticket_issue_action_time_photo", typeof(UnixTimestamp));
            AddMapping("ticket_issue_action_status_done", typeof(string));
            AddMapping("ticket_issue_action_time_done", typeof(UnixTimestamp));
            AddMapping("ticket_issue_action_status_text", typeof(string));
            AddMapping("ticket_issue_action_time_text", typeof(UnixTimestamp));
            AddMapping("ticket_issue_date_finished", typeof(UnixTimestamp));
            AddMapping("ticket_issue_duration", typeof(uint)); //e.g. from starting processing till resolved
            AddMapping("ticket_issue_checkin_time", typeof(UnixTimestamp));
            AddMapping("ticket_issue_checkout_time", typeof(UnixTimestamp));
            AddMapping("ticket_issue_planned_date", typeof(UnixTimestamp));
            AddMapping("ticket_issue_planned_user_id", typeof(RowIdentifier), isNullAllowed: true); //geplanter Techniker bei Anwahl aus Planung
            // The tour guid is the only string column registered with isNullAllowed: true.
            AddMapping("ticket_issue_planned_tourplanner_tour_guid", typeof(string), isNullAllowed: true);
            AddMapping("ticket_issue_dfd_order_id", typeof(string)); //DFD-Auftragsnummer
            AddMapping("ticket_issue_extrabilling", typeof(string)); //Zusatzabrechnung
            AddMapping("ticket_issue_review_dfd", typeof(string)); //Bewertung

            // Resulting data
            AddMapping("ticket_issue_date_target", typeof(string)); //target date, e.g. from awaiting parts to next date
            // Priority is free text, so the mapping does not restrict values to the listed codes.
            AddMapping("ticket_issue_priority", typeof(string)); //P1, P2, P3, P4
            AddMapping("ticket_issue_title", typeof(string)); //FT-Nummer - Name (only for mobile - there type and resolution is shown)
            AddMapping("ticket_issue_resolution", typeof(string));
            // The check flag is a uint paired with a UnixTimestamp check date on the next line.
            AddMapping("ticket_issue_check", typeof(uint)); //checkbox, if resolvd, ctyped or noted
            AddMapping("ticket_issue_check_date", typeof(UnixTimestamp));
            AddMapping("ticket_issue_is_finished", typeof(uint)); //TicketFinished-Checkbox
            AddMapping("ticket_issue_is_print", typeof(uint));
        }
    }
}
