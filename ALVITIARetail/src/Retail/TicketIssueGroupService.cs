using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
  /// <summary>
  /// Plain table service for ticket issue groups with default lookup.
  /// </summary>
  public class  TicketIssueGroupService : AbstractService<TicketIssueGroupModel> { }
}
