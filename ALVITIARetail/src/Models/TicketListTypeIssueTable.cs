/*
 * Declares the column layout of the "ticket_list_type_issue" table and binds that table name to
 * TicketListTypeIssueModel through the base Table constructor. It then registers each column name
 * with the type its values are stored as. The has_* flag columns are stored as uint, and every
 * other column here is a string.
 */
using ALVITIA.DatabaseSchema;

namespace ALVITIA.Models
{
	public sealed class TicketListTypeIssueTable:
		Table
	{
		public TicketListTypeIssueTable()
			: base("ticket_list_type_issue", typeof(TicketListTypeIssueModel))
		{
			// Each AddMapping pairs a column name with its storage type, and that name must match
			// the column attribute of the model property that reads it. Flags use uint rather than
			// bool, as the model files do with their UInt32 flags that carry an unsigned-int JSON
			// converter. The *_text_* columns each hold a separate string, so adding a new one
			// needs its own mapping here.
			AddMapping("ticket_type_issue_create_ticket_rule_code", typeof(string));
			AddMapping("ticket_type_issue_has_assignee", typeof(uint));
			AddMapping("ticket_type_issue_has_comments", typeof(uint));
			AddMapping("ticket_type_issue_has_description", typeof(uint));
			AddMapping("ticket_type_issue_has_group", typeof(uint));
			AddMapping("ticket_type_issue_has_photos", typeof(uint));
			AddMapping("ticket_type_issue_has_title", typeof(uint));
			AddMapping("ticket_type_issue_is_todo_code", typeof(string));
			AddMapping("ticket_type_issue_name", typeof(string));
			AddMapping("ticket_type_issue_read_ticket_rule_code", typeof(string));
			AddMapping("ticket_type_issue_text_issue", typeof(string));
			AddMapping("ticket_type_issue_text_issue_group", typeof(string));
			AddMapping("ticket_type_issue_text_issue_group_label", typeof(string));
			AddMapping("ticket_type_issue_text_issue_groups", typeof(string));
			AddMapping("ticket_type_issue_text_issue_in_issue_group", typeof(string));
			AddMapping("ticket_type_issue_text_issue_label", typeof(string));
			AddMapping("ticket_type_issue_text_issues", typeof(string));
			AddMapping("ticket_type_issue_text_issues_in_issue_group", typeof(string));
			AddMapping("ticket_type_issue_text_new_issue", typeof(string));
			AddMapping("ticket_type_issue_text_no_issues_found", typeof(string));
			AddMapping("ticket_type_issue_text_shared_fields_confirm_copy", typeof(string));
			AddMapping("ticket_type_issue_text_shared_fields_create_another", typeof(string));
			AddMapping("ticket_type_issue_text_shared_fields_list_header", typeof(string));
			AddMapping("ticket_type_issue_title", typeof(string));
			AddMapping("ticket_type_issue_users_assignee_rule_code", typeof(string));
			AddMapping("ticket_type_issue_users_watcher_rule_code", typeof(string));
			AddMapping("ticket_type_issue_visible_in_app_code", typeof(string));
			AddMapping("ticket_type_issue_write_ticket_rule_code", typeof(string));
		}
	}
}
