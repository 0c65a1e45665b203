/*
 * Registers the request_status table for RequestStatusModel and gives each column its value type.
 * The two flag columns are uint, the form and type issue references are RowIdentifier, and the
 * rest are strings.
 */
using ALVITIA.DatabaseSchema;

namespace ALVITIA.Models
{
    public sealed class RequestStatusTable : Table
    {
        public RequestStatusTable() : base("request_status", typeof(RequestStatusModel))
        {
            AddMapping("request_status_is_actions_editable", typeof(uint));
            AddMapping("request_status_is_first_status", typeof(uint));
            AddMapping("request_status_is_todo_code", typeof(string));
            AddMapping("request_status_name", typeof(string));
            AddMapping("request_status_read_request_rule_code", typeof(string));
            // These two RowIdentifier columns are the ones RequestStatusModel passes to GetRelated
            // and to the cached type issue lookup.
            AddMapping("request_status_request_form_id", typeof(ALVITIA.Standard.RowIdentifier));
            AddMapping("request_status_request_type_issue_id", typeof(ALVITIA.Standard.RowIdentifier));
            AddMapping("request_status_title", typeof(string));
            AddMapping("request_status_title_request_rule_code", typeof(string));
            AddMapping("request_status_type", typeof(string));
            AddMapping("request_status_visible_in_app_code", typeof(string));
            AddMapping("request_status_write_request_rule_code", typeof(string));
        }
    }
}
