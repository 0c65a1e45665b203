/*
 * Registers the visit_action table with VisitActionModel as its model type, and declares each
 * column name with its CLR type in alphabetical order. These names and types match the
 * Column-attributed properties of VisitActionModel, so a column added, renamed or retyped in one
 * place needs the same change in the other.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;

namespace ALVITIA.Models
{
    public sealed class VisitActionTable : Table
    {
        /// <summary>
        /// The third argument, true, is passed only for the division, shop and visit identifier
        /// columns, the same three that VisitActionModel marks [Indexed].
        /// </summary>
        public VisitActionTable() : base("visit_action", typeof(VisitActionModel))
        {
            AddMapping("visit_action_command", typeof(string));
            AddMapping("visit_action_comment", typeof(string));
            AddMapping("visit_action_comment_is_required", typeof(uint));
            AddMapping("visit_action_division_id", typeof(RowIdentifier), true);
            AddMapping("visit_action_file_guids", typeof(string));
            AddMapping("visit_action_fms_survey_action_id", typeof(RowIdentifier));
            AddMapping("visit_action_fms_survey_id", typeof(RowIdentifier));
            AddMapping("visit_action_geo_lat", typeof(double));
            AddMapping("visit_action_geo_lng", typeof(double));
            AddMapping("visit_action_group", typeof(string));
            AddMapping("visit_action_is_required", typeof(uint));
            AddMapping("visit_action_photo_is_required", typeof(uint));
            AddMapping("visit_action_request_issue_id", typeof(RowIdentifier));
            AddMapping("visit_action_request_type_issue_id", typeof(RowIdentifier));
            AddMapping("visit_action_shop_id", typeof(RowIdentifier), true);
            AddMapping("visit_action_status", typeof(string));
            // Mapped as long, matching the model's long property, unlike the other *_id columns,
            // which are RowIdentifier.
            AddMapping("visit_action_template_id", typeof(long));
            AddMapping("visit_action_ticket_issue_id", typeof(RowIdentifier));
            AddMapping("visit_action_ticket_type_issue_id", typeof(RowIdentifier));
            // Set to the current time on save whenever the action has a parent visit attached.
            AddMapping("visit_action_time_edit", typeof(UnixTimestamp));
            AddMapping("visit_action_title", typeof(string));
            AddMapping("visit_action_type", typeof(string));
            AddMapping("visit_action_type_material_id", typeof(RowIdentifier));
            AddMapping("visit_action_type_postool_id", typeof(RowIdentifier));
            AddMapping("visit_action_type_product_id", typeof(RowIdentifier));
            AddMapping("visit_action_user_id", typeof(RowIdentifier));
            AddMapping("visit_action_user_name", typeof(string));
            AddMapping("visit_action_visit_config_id", typeof(RowIdentifier));
            AddMapping("visit_action_visit_id", typeof(RowIdentifier), true);
        }
    }
}
