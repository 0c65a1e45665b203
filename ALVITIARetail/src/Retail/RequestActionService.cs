/*
 * Returns an issue's request actions, taken from a preloaded list when one is given or else
 * queried by issue id and server id, then attaches the issue to each action and validates it.
 */
using ALVITIA.Diagnostics;
using ALVITIA.Exceptions;
using ALVITIA.Framework;
using ALVITIA.Models;
using System.Collections.Generic;
using System.Linq;

namespace ALVITIA.Retail
{
	public class RequestActionService : AbstractService<RequestActionModel>
	{
		public IReadOnlyList<RequestActionModel> GetRequestActions(RequestIssueModel issue, IReadOnlyList<RequestActionModel> preloaded_list = null)
		{
			IReadOnlyList<RequestActionModel> actions;
			if (preloaded_list != null)
			{
				actions = preloaded_list.Where(ra => ra.request_action_request_issue_id == issue.id && ra.server_id == issue.server_id).ToArray();
				// The count check keeps First() from throwing on an empty sequence; with attempts
				// 1 and 2 present, only attempt 2's actions remain, sorted by index.
				if (actions.Count > 0)
					actions = actions.GroupBy(ra => ra.request_action_attempt).OrderByDescending(g => g.Key).First().OrderBy(ra => ra.request_action_index).ToList();
			}
			else
			{
				actions = GetBy(ra => (long)ra.request_action_request_issue_id == (long)issue.id && (int)ra.server_id == (int)issue.server_id);
				if (actions.Count > 0)
					actions = actions.GroupBy(ra => ra.request_action_attempt).OrderByDescending(g => g.Key).First().OrderBy(ra => ra.request_action_index).ToList();
			}
			foreach (RequestActionModel action in actions)
			{
				action.SetRequest(issue);
				action.Validate();
			}
			return actions;
		}
	}
}
