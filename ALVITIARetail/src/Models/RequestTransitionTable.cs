/*
 * Registers the request_transition table for RequestTransitionModel and gives each column its
 * value type. The three flags are uint, the five references are RowIdentifier, and the two
 * approval columns, the button and confirm texts, the type and the rule code are strings.
 */
using ALVITIA.DatabaseSchema;

namespace ALVITIA.Models
{
    public sealed class RequestTransitionTable : Table
    {
        public RequestTransitionTable() : base("request_transition", typeof(RequestTransitionModel))
        {
            AddMapping("request_transition_affects_entire_group", typeof(uint));
            AddMapping("request_transition_approval_email", typeof(string));
            AddMapping("request_transition_approval_view", typeof(string));
            AddMapping("request_transition_button_text", typeof(string));
            AddMapping("request_transition_confirm_text", typeof(string));
            AddMapping("request_transition_request_form_id", typeof(ALVITIA.Standard.RowIdentifier));
            AddMapping("request_transition_request_type_issue_id", typeof(ALVITIA.Standard.RowIdentifier));
            // The ok target is the one RequestTransitionModel resolves through
            // RequestStatusService. The model's helpers don't read the source or notok columns.
            AddMapping("request_transition_source_request_status_id", typeof(ALVITIA.Standard.RowIdentifier));
            AddMapping("request_transition_target_request_status_id_notok", typeof(ALVITIA.Standard.RowIdentifier));
            AddMapping("request_transition_target_request_status_id_ok", typeof(ALVITIA.Standard.RowIdentifier));
            AddMapping("request_transition_type", typeof(string));
            AddMapping("request_transition_use_in_app", typeof(uint));
            AddMapping("request_transition_use_request_rule_code", typeof(string));
            AddMapping("request_transition_use_required_checks", typeof(uint));
        }
    }
}
