using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
  /// <summary>
  /// Plain table service for ticket issue data with default lookup.
  /// </summary>
  public class TicketIssueDataService : AbstractService<TicketIssueDataModel> { }
}
