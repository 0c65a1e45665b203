/*
 * Turns visit configuration JSON into action templates and uses each template to build or refresh
 * a VisitActionModel for a visit. VisitConfigData holds the list of templates. Each
 * VisitConfigDataAction maps one JSON object onto its properties through the JsonProperty names
 * and the listed converters. CreateFromTemplate makes a fresh action carrying visit, user and
 * template values. ApplyTemplate overwrites only the template-derived fields of an existing
 * action. Both methods link the action to the given config, run Validate() and leave storing to
 * the caller.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using ALVITIA.Standard.JsonConverters;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace ALVITIA.Models
{
    /// <summary>
    /// Visit config item from database. Part of the _visitconfigs json object.
    /// </summary>
    public class VisitConfigData
    {
        public VisitConfigData()
        {
        }

        /// <summary>
        /// The list starts non-null, so a JSON object without "visit_actions" yields an empty list
        /// instead of null, and callers can iterate it without a check.
        /// </summary>
        [JsonProperty("visit_actions")]
        public List<VisitConfigDataAction> visit_actions = new List<VisitConfigDataAction>();

    }

    /// <summary>
    /// Visit item from database. Part of the configuration within the VisitConfigData.
    /// </summary>
    public class VisitConfigDataAction
    {
        public VisitConfigDataAction()
        {
        }

        /// <summary>
        /// Read through LongConverter and copied unchanged into every action made or refreshed from
        /// this template.
        /// </summary>
        [JsonProperty("visit_action_template_id")]
        [JsonConverter(typeof(LongConverter))]
        public long visit_action_template_id { get; set; }

        [JsonProperty("visit_action_group")]
        public string visit_action_group { get; set; }

        [JsonProperty("visit_action_type")]
        public string visit_action_type { get; set; }

        [JsonProperty("visit_action_title")]
        public string visit_action_title { get; set; }

        [JsonProperty("visit_action_command")]
        public string visit_action_command { get; set; }

        /// <summary>
        /// The id-valued template fields are RowIdentifier values read through
        /// RowIdentifierConverter; both methods copy them to the action.
        /// </summary>
        [JsonProperty("visit_action_type_postool_id")]
        [JsonConverter(typeof(RowIdentifierConverter))]
        public RowIdentifier visit_action_type_postool_id { get; set; }

        [JsonProperty("visit_action_type_product_id")]
        [JsonConverter(typeof(RowIdentifierConverter))]
        public RowIdentifier visit_action_type_product_id { get; set; }

        [JsonProperty("visit_action_type_material_id")]
        [JsonConverter(typeof(RowIdentifierConverter))]
        public RowIdentifier visit_action_type_material_id { get; set; }
        
        /// <summary>
        /// The three required flags are unsigned integers, not booleans, and both methods pass them
        /// through to the action without interpreting them.
        /// </summary>
        [JsonProperty("visit_action_comment_is_required")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint visit_action_comment_is_required { get; set; }

        [JsonProperty("visit_action_photo_is_required")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint visit_action_photo_is_required { get; set; }

        [JsonProperty("visit_action_is_required")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint visit_action_is_required { get; set; }

        [JsonProperty("visit_action_fms_survey_action_id")]
        [JsonConverter(typeof(RowIdentifierConverter))]
        public RowIdentifier visit_action_fms_survey_action_id { get; set; }

        [JsonProperty("visit_action_fms_survey_id")]
        [JsonConverter(typeof(RowIdentifierConverter))]
        public RowIdentifier visit_action_fms_survey_id { get; set; }

        [JsonProperty("visit_action_ticket_type_issue_id")]
        [JsonConverter(typeof(RowIdentifierConverter))]
        public RowIdentifier visit_action_ticket_type_issue_id { get; set; }

        [JsonProperty("visit_action_ticket_issue_id")]
        [JsonConverter(typeof(RowIdentifierConverter))]
        public RowIdentifier visit_action_ticket_issue_id { get; set; }

        /// <summary>
        /// Kept as a single string and copied as is; neither method splits or parses it.
        /// </summary>
        [JsonProperty("visit_action_file_guids")]
        public string visit_action_file_guids { get; set; }

        /// <summary>
        /// Creates and returns a new visit action which matches to this template but it does not
        /// Store() the object yet.
        /// </summary>
        public VisitActionModel CreateFromTemplate(VisitModel visit, VisitConfigModel visit_config)
        {
            // The new action is bound to a table instance built from the visit's wrapper and
            // server_id. The user id is looked up per server with the visit's server_id, and
            // status starts as an empty string.
            var result = new VisitActionModel(TableInstance.Create(visit.Wrapper, visit.server_id))
            {
                visit_action_shop_id = visit.visit_shop_id,
                visit_action_visit_id = visit.id,
                visit_action_division_id = visit.visit_division_id,
                visit_action_status = "",
                visit_action_user_id = visit.Wrapper.AuthenticationDetails.CurrentUser.user_ids[() => visit.server_id],
                visit_action_user_name = visit.Wrapper.AuthenticationDetails.CurrentUser.user_name_default,
                visit_action_template_id = visit_action_template_id,
                visit_action_group = visit_action_group,
                visit_action_type = visit_action_type,
                visit_action_title = visit_action_title,
                visit_action_command = visit_action_command,
                visit_action_type_postool_id = visit_action_type_postool_id,
                visit_action_type_product_id = visit_action_type_product_id,
                visit_action_type_material_id = visit_action_type_material_id,
                visit_action_ticket_issue_id = visit_action_ticket_issue_id,
                visit_action_ticket_type_issue_id = visit_action_ticket_type_issue_id,
                visit_action_file_guids = visit_action_file_guids,
                visit_action_photo_is_required = visit_action_photo_is_required,
                visit_action_comment_is_required = visit_action_comment_is_required,
                visit_action_is_required = visit_action_is_required,
                visit_action_fms_survey_action_id = visit_action_fms_survey_action_id,
                visit_action_fms_survey_id = visit_action_fms_survey_id,
                visit_action_visit_config_id = visit_config.id,
            };
            // Validate runs before the action is returned, but nothing is stored here; the caller
            // must store the result.
            result.Validate();
            return result;
        }

        /// <summary>
        /// Did not use the method "CreateFromTemplate" on purpose, to avoid clutter and get a split
        /// between create and update for easy maintenance, in case it is needed.
        /// </summary>
        public VisitActionModel ApplyTemplate(VisitActionModel result, VisitModel visit, VisitConfigModel visit_config)
        {
            // Shop, visit, user and status fields are not touched here, so an existing action
            // keeps its own; only the division is refreshed from the visit.
            result.visit_action_division_id = visit.visit_division_id;
            result.visit_action_template_id = visit_action_template_id;
            result.visit_action_group = visit_action_group;
            result.visit_action_type = visit_action_type;
            result.visit_action_title = visit_action_title;
            result.visit_action_type_postool_id = visit_action_type_postool_id;
            result.visit_action_type_product_id = visit_action_type_product_id;
            result.visit_action_type_material_id = visit_action_type_material_id;
            // The ticket issue id is overwritten only when the template has one above zero. For
            // example, a template value of 0 leaves an action's existing id of 42 in place, while
            // a template value of 7 replaces it with 7.
            if (visit_action_ticket_issue_id > 0)
                result.visit_action_ticket_issue_id = visit_action_ticket_issue_id;
            // Unlike the issue id above, the ticket type issue id is always overwritten, even when
            // the template value is zero.
            result.visit_action_ticket_type_issue_id = visit_action_ticket_type_issue_id;
            result.visit_action_file_guids = visit_action_file_guids;
            result.visit_action_command = visit_action_command;

            result.visit_action_photo_is_required = visit_action_photo_is_required;
            result.visit_action_comment_is_required = visit_action_comment_is_required;
            result.visit_action_is_required = visit_action_is_required;
            // Same guard as the ticket issue id: a zero survey action id in the template keeps the
            // action's current one, while the survey id below is always replaced.
            if (visit_action_fms_survey_action_id > 0)
                result.visit_action_fms_survey_action_id = visit_action_fms_survey_action_id;
            result.visit_action_fms_survey_id = visit_action_fms_survey_id;
            // Re-links the action to the config passed in, so applying a template from another
            // config moves the action to that config.
            result.visit_action_visit_config_id = visit_config.id;

            // The same instance that was passed in is validated and returned, so the caller's
            // reference already reflects every change.
            result.Validate();
            return result;
        }
    }
}
