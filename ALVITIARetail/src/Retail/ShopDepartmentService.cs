using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Standard;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Service for the departments of a shop.
    /// </summary>
    public sealed class ShopDepartmentService : AbstractService<ShopDepartmentModel>
    {
        /// <summary>
        /// The rows of one shop; a default server_id keeps rows from every server.
        /// </summary>
        public IReadOnlyList<ShopDepartmentModel> GetByShopID(ServerIdentifier server_id, RowIdentifier shop_id)
        {
            var list = _getSelect()
                .Where(row => row.shop_department_shop_id == shop_id)
                .ExecuteQuery();
            if (server_id != default)
                list = list.Where(row => row.server_id == server_id).ToImmutableArray();
            return list;
        }
    }
}
