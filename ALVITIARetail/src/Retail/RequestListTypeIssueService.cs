/*
 * Provides the request list type issue service, setting its lookup mode to table mode.
 */
using ALVITIA.Diagnostics;
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Standard;

namespace ALVITIA.Retail {
	public class RequestListTypeIssueService : AbstractService<RequestListTypeIssueModel> {
		public override LookupMode LookupMode => LookupMode.Table;
	}
}
