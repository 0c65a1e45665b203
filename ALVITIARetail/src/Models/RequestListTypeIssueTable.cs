/*
 * Registers the column layout of the request_list_type_issue table and ties it to
 * RequestListTypeIssueModel, passing both to the Table base constructor. Each AddMapping call
 * pairs a column name with the .NET type its values take. The has_ and is_relevant columns are
 * given uint, and the rule codes, name, title and text columns are given string. The class has no
 * other members, so all of its work happens in this constructor.
 */
using Newtonsoft.Json;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.Enums;
using ALVITIA.Standard.Factories;
using ALVITIA.Standard.WebInterface;
using ALVITIA.Standard.HostInterface;
using ALVITIA.DatabaseSchema;


namespace ALVITIA.Models
{
    /// <summary>
    /// RequestListTypeIssueTable.
    /// </summary>
    public sealed class RequestListTypeIssueTable : Table
    {
        /// <summary>
        /// Create a new instance of the table.
        /// </summary>
        public RequestListTypeIssueTable() : base("request_list_type_issue", typeof(RequestListTypeIssueModel))
        {
            // Columns ending in _code are typed string, while the flag-style has_ columns that
            // follow are typed uint rather than bool.
            AddMapping("request_type_issue_create_request_rule_code", typeof(string));
            AddMapping("request_type_issue_has_assignee", typeof(uint));
            AddMapping("request_type_issue_has_comments", typeof(uint));
            AddMapping("request_type_issue_has_description", typeof(uint));
            AddMapping("request_type_issue_has_group", typeof(uint));
            AddMapping("request_type_issue_has_photos", typeof(uint));
            AddMapping("request_type_issue_has_title", typeof(uint));
            // Unlike the other mappings, this name starts with an underscore and has no
            // request_type_issue prefix; it is registered exactly as written.
            AddMapping("_is_relevant_for_shop", typeof(uint));
            AddMapping("request_type_issue_is_todo_code", typeof(string));
            AddMapping("request_type_issue_name", typeof(string));
            AddMapping("request_type_issue_read_request_rule_code", typeof(string));
            // The text_ columns from here through shared_fields_list_header are all strings, one
            // per piece of labelled wording such as headers, labels and empty-list messages.
            AddMapping("request_type_issue_text_issue", typeof(string));
            AddMapping("request_type_issue_text_issue_group", typeof(string));
            AddMapping("request_type_issue_text_issue_group_label", typeof(string));
            AddMapping("request_type_issue_text_issue_groups", typeof(string));
            AddMapping("request_type_issue_text_issue_in_issue_group", typeof(string));
            AddMapping("request_type_issue_text_issue_label", typeof(string));
            AddMapping("request_type_issue_text_issues", typeof(string));
            AddMapping("request_type_issue_text_issues_in_issue_group", typeof(string));
            AddMapping("request_type_issue_text_new_issue", typeof(string));
            AddMapping("request_type_issue_text_no_issues_found", typeof(string));
            AddMapping("request_type_issue_text_shared_fields_confirm_copy", typeof(string));
            AddMapping("request_type_issue_text_shared_fields_create_another", typeof(string));
            AddMapping("request_type_issue_text_shared_fields_list_header", typeof(string));
            AddMapping("request_type_issue_title", typeof(string));
            AddMapping("request_type_issue_users_assignee_rule_code", typeof(string));
            AddMapping("request_type_issue_users_watcher_rule_code", typeof(string));
            AddMapping("request_type_issue_visible_in_app_code", typeof(string));
            AddMapping("request_type_issue_write_request_rule_code", typeof(string));
        }
    }
}
