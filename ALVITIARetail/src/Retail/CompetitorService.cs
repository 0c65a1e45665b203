/*
 * Reads competitor rows whose in_app equals 1 and looks them up by shop or by shop department.
 * Both lookups query the database by the owning id. When a non-default server id is given, they
 * then filter the result in memory by server.
 */
using System.Collections.Immutable;

namespace ALVITIA.Retail
{
	public sealed class CompetitorService : AbstractService<CompetitorModel>
	{
		protected override DatabaseQuery<CompetitorModel> _getSelect() => base._getSelect()
			.Where(row => row.in_app == 1U);

		protected override DatabaseQuery<CompetitorModel> FilterNonGenericOptions(DatabaseQuery<CompetitorModel> ds, ServerIdentifier server_id, RowIdentifier shop_id)
			=> ds.Where(row => row.competitor_shop_id == shop_id);

		public IReadOnlyList<CompetitorModel> GetByShopID(ServerIdentifier server_id, RowIdentifier shop_id)
		{
			var list = _getSelect()
				.Where(row => row.competitor_shop_id == shop_id)
				.ExecuteQuery();
			// A default server id means no server filter, so rows from every server are returned.
			if (server_id != default)
				list = list.Where(row => row.server_id == server_id).ToImmutableArray();
			return list;
		}
		public IReadOnlyList<CompetitorModel> GetByShopDepartmentID(ServerIdentifier server_id, RowIdentifier shop_department_id)
		{
			var list = _getSelect()
				.Where(row => row.competitor_shop_department_id == shop_department_id)
				.ExecuteQuery();
			if (server_id != default)
				list = list.Where(row => row.server_id == server_id).ToImmutableArray();
			return list;
		}
	}
}
