/*
 * Restricts inquiry queries to one shop. This happens both in the service's shop-specific filter
 * and in a direct lookup that can also narrow the fetched rows to one server.
 */
using ALVITIA.DatabaseQueries;
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Standard;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace ALVITIA.Retail
{
	public class InquiryService : AbstractService<InquiryModel>
	{
		/// <summary>
		/// Only shop_id narrows the query here, and server_id is ignored.
		/// </summary>
		protected override DatabaseQuery<InquiryModel> FilterNonGenericOptions(DatabaseQuery<InquiryModel> ds, ServerIdentifier server_id, RowIdentifier shop_id)
		{
			return ds.Where(row => row.shop_id == shop_id);
		}

		public IReadOnlyList<InquiryModel> GetByShopID(ServerIdentifier server_id, RowIdentifier shop_id)
		{
			var query = this._getSelect().Where(row => row.shop_id == shop_id);
			var queried = query.ExecuteQuery();

			// ServerIdentifier.Invalid means no server filter, so the shop's rows are returned as
			// fetched. Otherwise the server match runs in memory on the executed result, not in
			// the query.
			return server_id != ServerIdentifier.Invalid ? queried.Where(row => row.server_id == server_id).ToImmutableArray() : queried;
		}
	}
}
