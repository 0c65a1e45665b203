using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
	/// <summary>
	/// Service for the ticket issues.
	/// </summary>
	public class TicketIssueService : AbstractService<TicketIssueModel>
	{
	}
}
