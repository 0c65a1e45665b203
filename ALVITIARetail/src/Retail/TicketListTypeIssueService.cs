using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
	/// <summary>
	/// Service for the ticket types; lookups go through the table lookup mode like the request
	/// types.
	/// </summary>
	public class TicketListTypeIssueService : AbstractService<TicketListTypeIssueModel>
	{
		public override LookupMode LookupMode => LookupMode.Table;
	}
}
