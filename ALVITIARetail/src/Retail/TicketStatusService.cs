using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
	/// <summary>
	/// Service for ticket status records, looked up by key and name like the request statuses.
	/// </summary>
	public class TicketStatusService : AbstractService<TicketStatusModel>
	{
		public override LookupMode LookupMode => LookupMode.KeyAndName;
	}
}
