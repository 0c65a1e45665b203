/*
 * Fetches the actions of one ticket issue, either by filtering a preloaded list in memory or by
 * querying through GetBy, both matched on issue id and server id. It keeps only the group with the
 * highest attempt number, orders that group by index, and binds each action to the issue before
 * validating it.
 */
using System.Collections.Generic;
using System.Linq;
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Standard.Extensions;

namespace ALVITIA.Retail
{
  public class TicketActionService : AbstractService<TicketActionModel>
  {
    public IReadOnlyList<TicketActionModel> GetTicketActions(
      TicketIssueModel issue, IReadOnlyList<TicketActionModel>? preloaded_list = null)
    {
      IReadOnlyList<TicketActionModel> res;

      if (preloaded_list != null)
      {
        res = preloaded_list
              .Where(ra => ra.ticket_action_ticket_issue_id == issue.id &&
                           ra.server_id == issue.server_id)
              .ToArray();

        // The empty check is needed because First throws when there are no groups. Example:
        // attempts 1,1,2,2 with indexes 3 and 1 in attempt 2 return only the attempt-2 pair, index
        // 1 first.
        if (res.Count > 0)
        {
          res = res.GroupBy(ra => ra.ticket_action_attempt)
                   .OrderByDescending(g => g.Key)
                   .First()
                   .OrderBy(ra => ra.ticket_action_index)
                   .ToList();
        }
      }
      else
      {
        res = GetBy(ra => ra.ticket_action_ticket_issue_id == issue.id &&
                          ra.server_id == issue.server_id);

        if (res.Count > 0)
        {
          res = res.GroupBy(ra => ra.ticket_action_attempt)
                   .OrderByDescending(g => g.Key)
                   .First()
                   .OrderBy(ra => ra.ticket_action_index)
                   .ToList();
        }
      }

      foreach (var ra in res)
      {
        ra.SetTicket(issue);
        ra.Validate();
      }

      return res;
    }
  }
}
