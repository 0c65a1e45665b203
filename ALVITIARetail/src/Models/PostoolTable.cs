/*
 * Declares the column layout of the postool table for PostoolModel. Each AddMapping call registers
 * a column name with the type it is read as: RowIdentifier, uint, int, string, nullable double or
 * UnixTimestamp. These names must match the column names the model uses exactly.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;

namespace ALVITIA.Models
{
    public sealed class PostoolTable : Table {
        /// <summary>
        /// Binds the table name "postool" to the PostoolModel type passed to the base.
        /// </summary>
        public PostoolTable() : base("postool", typeof(PostoolModel)) {
            AddMapping("_is_pickup_unsynced", typeof(uint));
            // A third argument of true is passed only for some RowIdentifier columns and for
            // postool_serial. Keep it on the same columns when adding or renaming mappings,
            // because the Table base decides what it does.
            AddMapping("action_id", typeof(RowIdentifier), true);
            AddMapping("parent_postool_id", typeof(RowIdentifier), true);
            AddMapping("postool_adaption", typeof(string));
            AddMapping("postool_alarm_kumoh_1", typeof(string));
            AddMapping("postool_alarm_kumoh_3", typeof(string));
            AddMapping("postool_alarm_kumoh_5", typeof(string));
            AddMapping("postool_alarm_kumoh_5_version", typeof(string));
            AddMapping("postool_alarm_kumoh_6", typeof(string));
            AddMapping("postool_app_layout_diagnostics", typeof(string));
            AddMapping("postool_configuration_bench", typeof(uint));
            AddMapping("postool_configuration_bench_b", typeof(uint));
            AddMapping("postool_configuration_couch", typeof(uint));
            AddMapping("postool_configuration_couch_b", typeof(uint));
            AddMapping("postool_configuration_header", typeof(string));
            AddMapping("postool_configuration_panel", typeof(string));
            AddMapping("postool_configuration_pillar", typeof(uint));
            AddMapping("postool_configuration_signagepole", typeof(string));
            AddMapping("postool_configuration_stele", typeof(uint));
            AddMapping("postool_configuration_table", typeof(uint));
            AddMapping("postool_configuration_table_b", typeof(uint));
            // The dimension and floor-size columns are double?, so a row can carry no value for a
            // measurement, unlike the int and uint columns.
            AddMapping("postool_dim1_d", typeof(double?));
            AddMapping("postool_dim1_h", typeof(double?));
            AddMapping("postool_dim1_w", typeof(double?));
            AddMapping("postool_dim2_d", typeof(double?));
            AddMapping("postool_dim2_h", typeof(double?));
            AddMapping("postool_dim2_w", typeof(double?));
            AddMapping("postool_division_id", typeof(RowIdentifier), true);
            AddMapping("postool_floor_d", typeof(double?));
            AddMapping("postool_floor_w", typeof(double?));
            AddMapping("postool_fms_survey_action_id", typeof(RowIdentifier), true);
            AddMapping("postool_has_floor", typeof(uint));
            AddMapping("postool_is_module", typeof(uint));
            AddMapping("postool_location", typeof(string));
            AddMapping("postool_placement_entrance", typeof(uint));
            AddMapping("postool_placement_escalator", typeof(uint));
            AddMapping("postool_placement_mainfloor", typeof(uint));
            AddMapping("postool_postool_guideline_id", typeof(RowIdentifier), true);
            AddMapping("postool_postool_layout_id", typeof(RowIdentifier), true);
            AddMapping("postool_prio", typeof(int));
            AddMapping("postool_request_action_id", typeof(RowIdentifier), true);
            AddMapping("postool_serial", typeof(string), true);
            AddMapping("postool_shop_asset_guid", typeof(string));
            AddMapping("postool_shop_department_id", typeof(RowIdentifier), true);
            AddMapping("postool_status", typeof(string));
            // Unlike most id columns here, postool_supplier_id, postool_type_postool_module_id,
            // postool_type_postool_portlayout_id and user_id are registered without the true
            // argument.
            AddMapping("postool_supplier_id", typeof(RowIdentifier));
            AddMapping("postool_ticket_action_id", typeof(RowIdentifier), true);
            // Delivery and pickup times are UnixTimestamp values, the same type the guideline
            // model uses for its dates.
            AddMapping("postool_time_delivery", typeof(UnixTimestamp));
            AddMapping("postool_time_pickup", typeof(UnixTimestamp));
            AddMapping("postool_title", typeof(string));
            AddMapping("postool_type_postool_module_id", typeof(RowIdentifier));
            // Module order is a signed int, as is postool_prio. The placement columns and the
            // non-string configuration columns use uint.
            AddMapping("postool_type_postool_module_order", typeof(int));
            AddMapping("postool_type_postool_portlayout_id", typeof(RowIdentifier));
            AddMapping("postool_visit_action_id", typeof(RowIdentifier), true);
            AddMapping("shop_id", typeof(RowIdentifier), true);
            // ixdetra_order_id is mapped as a string column, not as a RowIdentifier.
            AddMapping("ixdetra_order_id", typeof(string));
            AddMapping("type_postool_group", typeof(string));
            AddMapping("type_postool_id", typeof(RowIdentifier), true);
            AddMapping("type_postool_layout_id", typeof(RowIdentifier), true);
            AddMapping("user_id", typeof(RowIdentifier));
        }
    }
}
