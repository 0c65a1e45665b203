/*
 * Declares the database shape expected for visits: three tables, visit_config, visit_action and
 * visit, with their foreign keys, the table each key relates to, and typed columns. Everything is
 * registered in the constructor through Require calls inherited from AbstractSchemaDeclaration, so
 * a constructed instance already carries the full declaration. Most foreign keys are followed by a
 * RequireRelation naming the target table. A few keys and one column also pass
 * RequireIndex.MustHave.
 */
using System.Collections.Immutable;
using ALVITIA.DatabaseSchema;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
    public class SchemaDeclaration_Visit : AbstractSchemaDeclaration
    {
        /// <summary>
        /// The constructor takes no arguments, so every instance requires the same tables, keys and
        /// columns.
        /// </summary>
        public SchemaDeclaration_Visit()
        {
            // visit_config is declared first, and both visit_action and visit later point their
            // visit_config_id keys at it. Each of its three division keys is paired with a
            // relation to the matching list_division table, and none of them requires an index.
            RequireTable("visit_config");
            RequireForeignKey("visit_config", "visit_config_division_cluster_id");
            RequireRelation("visit_config", "visit_config_division_cluster_id", "list_division_cluster");
            RequireForeignKey("visit_config", "visit_config_division_id");
            RequireRelation("visit_config", "visit_config_division_id", "list_division");
            RequireForeignKey("visit_config", "visit_config_division_sub_id");
            RequireRelation("visit_config", "visit_config_division_sub_id", "list_division_sub");
            RequireColumn("visit_config", "visit_config_type", "string!");
            RequireColumn("visit_config", "visit_config_data", "string!");
            RequireColumn("visit_config", "visit_config_label", "string!");

            // visit_action links an action to a division, shop, user and visit, and to survey,
            // ticket, request, config and list-type rows. Each of these keys is paired with its
            // relation.
            RequireTable("visit_action");
            // On visit_action, only the division, shop and visit keys carry RequireIndex.MustHave.
            // The other keys are declared without that argument.
            RequireForeignKey("visit_action", "visit_action_division_id", RequireIndex.MustHave);
            RequireRelation("visit_action", "visit_action_division_id", "list_division");
            RequireForeignKey("visit_action", "visit_action_shop_id", RequireIndex.MustHave);
            RequireRelation("visit_action", "visit_action_shop_id", "shop");
            RequireForeignKey("visit_action", "visit_action_user_id");
            RequireRelation("visit_action", "visit_action_user_id", "user");
            RequireForeignKey("visit_action", "visit_action_visit_id", RequireIndex.MustHave);
            RequireRelation("visit_action", "visit_action_visit_id", "visit");
            RequireForeignKey("visit_action", "visit_action_fms_survey_id");
            RequireRelation("visit_action", "visit_action_fms_survey_id", "fms_survey");
            RequireForeignKey("visit_action", "visit_action_fms_survey_action_id");
            RequireRelation("visit_action", "visit_action_fms_survey_action_id", "fms_survey_action");
            RequireForeignKey("visit_action", "visit_action_ticket_issue_id");
            RequireRelation("visit_action", "visit_action_ticket_issue_id", "ticket_issue");
            RequireForeignKey("visit_action", "visit_action_ticket_type_issue_id");
            RequireRelation("visit_action", "visit_action_ticket_type_issue_id", "ticket_list_type_issue");
            RequireForeignKey("visit_action", "visit_action_request_type_issue_id");
            RequireRelation("visit_action", "visit_action_request_type_issue_id", "request_list_type_issue");
            RequireForeignKey("visit_action", "visit_action_request_issue_id");
            RequireRelation("visit_action", "visit_action_request_issue_id", "request_issue");
            RequireForeignKey("visit_action", "visit_action_visit_config_id");
            RequireRelation("visit_action", "visit_action_visit_config_id", "visit_config");
            RequireForeignKey("visit_action", "visit_action_type_postool_id");
            RequireRelation("visit_action", "visit_action_type_postool_id", "list_type_postool");
            RequireForeignKey("visit_action", "visit_action_type_product_id");
            RequireRelation("visit_action", "visit_action_type_product_id", "list_type_product");
            RequireForeignKey("visit_action", "visit_action_type_material_id");
            RequireRelation("visit_action", "visit_action_type_material_id", "list_type_material");
            // visit_action_template_id is declared as a plain long column rather than through
            // RequireForeignKey, so no relation is declared for it.
            RequireColumn("visit_action", "visit_action_template_id", "long");
            RequireColumn("visit_action", "visit_action_time_edit", "UnixTimestamp");
            RequireColumn("visit_action", "visit_action_user_name", "string!");
            RequireColumn("visit_action", "visit_action_title", "string!");
            RequireColumn("visit_action", "visit_action_command", "string!");
            RequireColumn("visit_action", "visit_action_comment", "string!");
            RequireColumn("visit_action", "visit_action_file_guids", "string!");
            RequireColumn("visit_action", "visit_action_group", "string!");
            RequireColumn("visit_action", "visit_action_type", "string!");
            RequireColumn("visit_action", "visit_action_status", "string!");
            // The is_required flags are declared as uint columns, and the geo coordinates as
            // double.
            RequireColumn("visit_action", "visit_action_comment_is_required", "uint");
            RequireColumn("visit_action", "visit_action_photo_is_required", "uint");
            RequireColumn("visit_action", "visit_action_geo_lat", "double");
            RequireColumn("visit_action", "visit_action_geo_lng", "double");
            RequireColumn("visit_action", "visit_action_is_required", "uint");

            // On visit, all four division and shop keys carry RequireIndex.MustHave, while the
            // department, user and config keys do not.
            RequireTable("visit");
            RequireForeignKey("visit", "visit_division_cluster_id", RequireIndex.MustHave);
            RequireRelation("visit", "visit_division_cluster_id", "list_division_cluster");
            RequireForeignKey("visit", "visit_division_id", RequireIndex.MustHave);
            RequireRelation("visit", "visit_division_id", "list_division");
            RequireForeignKey("visit", "visit_division_sub_id", RequireIndex.MustHave);
            RequireRelation("visit", "visit_division_sub_id", "list_division_sub");
            RequireForeignKey("visit", "visit_shop_id", RequireIndex.MustHave);
            RequireRelation("visit", "visit_shop_id", "shop");
            RequireForeignKey("visit", "visit_shop_department_id");
            RequireRelation("visit", "visit_shop_department_id", "shop_department");
            // Unlike every other key in this constructor, visit_user_id and visit_plan_user_id get
            // a foreign key but no RequireRelation to a target table.
            RequireForeignKey("visit", "visit_user_id");
            RequireForeignKey("visit", "visit_plan_user_id");
            RequireForeignKey("visit", "visit_visit_config_id");
            RequireRelation("visit", "visit_visit_config_id", "visit_config");
            RequireColumn("visit", "visit_type", "string!");
            // visit_plan_date is the only plain column, as opposed to a foreign key, that is
            // declared with RequireIndex.MustHave.
            RequireColumn("visit", "visit_plan_date", "UnixTimestamp", RequireIndex.MustHave);
            RequireColumn("visit", "visit_duration", "uint");
            RequireColumn("visit", "visit_reason", "string!");
            RequireColumn("visit", "visit_time_end", "UnixTimestamp");
            RequireColumn("visit", "visit_time_start", "UnixTimestamp");
            RequireColumn("visit", "visit_checkin_time", "UnixTimestamp");
            RequireColumn("visit", "visit_checkout_time", "UnixTimestamp");
            RequireColumn("visit", "visit_user_name", "string!");

            // These two visit columns are the only ones whose names start with an underscore. They
            // are declared as a timestamp and a required-string type, like the other columns.
            RequireColumn("visit", "_visit_time_edit", "UnixTimestamp");
            RequireColumn("visit", "_visit_status_done", "string!");
        }
    }
}
