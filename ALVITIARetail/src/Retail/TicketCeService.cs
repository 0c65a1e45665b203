/*
 * Data access for ticket CE records: lookup by shop with an optional server filter, the column
 * used for division filtering, and the status-code lists that sort tickets into open, progress,
 * evidence and done stages. Each status list is read from a config entry per division cluster,
 * with a built-in default.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Standard;
using ALVITIA.Barcode;
using ALVITIA.Network.Http;

namespace ALVITIA.Retail
{
	public class TicketCeService : AbstractService<TicketCeModel>, IInAppFilteredService, IDivisionFilteredService<TicketCeModel>
	{
		/// <summary>
		/// Queries by shop first, then narrows the rows in memory by server. Passing UNINITIALIZED
		/// returns the shop's rows from all servers.
		/// </summary>
		public IReadOnlyList<TicketCeModel> GetByShopID(ServerIdentifier server_id, RowIdentifier shop_id)
		{
			var requests = _getSelect()
				.Where(row => row.ticket_ce_shop_id == shop_id)
				.ExecuteQuery();
			if (server_id != ServerIdentifier.UNINITIALIZED)
			{
				requests = requests.Where(row => row.server_id == server_id).ToImmutableArray();
			}
			return requests;
		}

		/// <summary>
		/// Column name used by the division filter for this model.
		/// </summary>
		string IDivisionFilteredService<TicketCeModel>._getFieldNameDivisionId() => "ticket_ce_division_id";

		/// <summary>
		/// All four status getters read key "TICKET_" + cluster key + "_CONFIG" with their own
		/// entry and default, then split on commas and drop empty pieces. For example,
		/// "OPEN,,PROGRESS" yields ["OPEN", "PROGRESS"].
		/// </summary>
		public string[] GetStatusesForOpen(DivisionCluster division_cluster)
		{
			return Wrapper.Get<ListService>().GetConfigValue("TICKET_" + division_cluster.division_cluster_key + "_CONFIG", "STATUSES_OPEN", "OPEN").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
		}
		public string[] GetStatusesForProgress(DivisionCluster division_cluster)
		{
			return Wrapper.Get<ListService>().GetConfigValue("TICKET_" + division_cluster.division_cluster_key + "_CONFIG", "STATUSES_PROGRESS", "PROGRESS").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
		}
		public string[] GetStatusesForEvidence(DivisionCluster division_cluster)
		{
			return Wrapper.Get<ListService>().GetConfigValue("TICKET_" + division_cluster.division_cluster_key + "_CONFIG", "STATUSES_EVIDENCE", "DONE-SELRONOR").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
		}
		public string[] GetStatusesForDone(DivisionCluster division_cluster)
		{
			// The default holds three codes, so without config CANCELED and CANCELATION-REQUESTED
			// also count as done.
			return Wrapper.Get<ListService>().GetConfigValue("TICKET_" + division_cluster.division_cluster_key + "_CONFIG", "STATUSES_DONE", "DONE,CANCELED,CANCELATION-REQUESTED").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
		}

	}
}
