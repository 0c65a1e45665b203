/*
 * Returns the request issues of one shop, optionally narrowed to one server.
 */
using System.Collections.Immutable;
using System.Linq;

using ALVITIA.DatabaseSchema;

using ALVITIA.Framework;

using ALVITIA.Models;
using ALVITIA.Standard;

namespace ALVITIA.Retail {
	public class RequestIssueService : AbstractService<RequestIssueModel> {

		public System.Collections.Generic.IReadOnlyList<RequestIssueModel> GetByShopID(ServerIdentifier server_id, RowIdentifier shop_id) {
			var issues = _getSelect().Where(row => row.request_issue_shop_id == shop_id).ExecuteQuery();

			// A default server_id skips filtering; any other value filters the queried rows in
			// memory, after the shop query.
			if (server_id != default) {
				issues = issues.Where(row => row.server_id == server_id).ToImmutableArray();
			}

			return issues;
		}

	}
}
