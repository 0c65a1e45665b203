using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Standard;

namespace ALVITIA.Retail
{
  public abstract partial class TicketIssueBaseListPage
  {
    /// <summary>
    /// The statuses of an issue type; the one flagged as first status starts a new ticket.
    /// </summary>
    private IReadOnlyList<TicketStatusModel> _getStatuses(TicketListTypeIssueModel type_issue)
    {
      return type_issue.GetStatuses();
    }

    /// <summary>
    /// The tickets of the shop (all tickets without a shop), newest change first; with a type
    /// prefix only tickets whose status belongs to an issue type of that prefix.
    /// </summary>
    protected override Task<IReadOnlyList<Item>> _updateListInternalAsync()
    {
      return Task.Run<IReadOnlyList<Item>>(() =>
      {
        var service = _wrapper.Get<TicketIssueService>();
        IEnumerable<TicketIssueModel> issues;
        if (_shop != null)
        {
          var shop_id = _shop.id;
          issues = service.GetBy(row => row.ticket_issue_shop_id == shop_id);
        }
        else
        {
          issues = service.GetAll();
        }

        if (!string.IsNullOrEmpty(_type_issue_name))
        {
          var status_ids = _wrapper.Get<TicketListTypeIssueService>().CachedData
            .GetBy(row => row.ticket_type_issue_name.StartsWith(_type_issue_name))
            .SelectMany(type_issue => _getStatuses(type_issue))
            .Select(status => status.id)
            .ToImmutableHashSet();
          issues = issues.Where(issue => status_ids.Contains(issue.ticket_issue_ticket_status_id));
        }

        return issues
          .OrderByDescending(issue => issue.ticket_issue_time_modified)
          .Select(issue => (Item)new TableItem<TicketIssueModel>(issue))
          .ToImmutableArray();
      });
    }
  }
}
