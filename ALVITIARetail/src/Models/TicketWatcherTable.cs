/*
 * Declares the ticket_watcher table schema and binds it to TicketWatcherModel. It registers each
 * column name with its CLR type, and these names match the model's Column attributes.
 */
using ALVITIA.DatabaseSchema;

namespace ALVITIA.Models {
	public sealed class TicketWatcherTable : Table {
		public TicketWatcherTable(
		) : base("ticket_watcher", typeof(TicketWatcherModel)) {
			base.AddMapping("ticket_watcher_is_watching", typeof(uint));
			base.AddMapping("ticket_watcher_ticket_issue_id", typeof(Standard.RowIdentifier));
			base.AddMapping("ticket_watcher_time_created", typeof(UnixTimestamp));
			base.AddMapping("ticket_watcher_user_id", typeof(Standard.RowIdentifier));
		}
	}
}
