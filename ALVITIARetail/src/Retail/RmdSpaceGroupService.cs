/*
 * Data service for RmdSpaceGroupModel rows that adds a lookup of all groups for one shop,
 * optionally narrowed to one server.
 */
using System.Collections.Generic;
using ALVITIA.Framework;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Immutable;
using Newtonsoft.Json;
using ALVITIA.Models;
using ALVITIA.DatabaseQueries.Extensions;
using ALVITIA.Standard;
using ALVITIA.DatabaseSchema;

namespace ALVITIA.Retail
{
    public class RmdSpaceGroupService : AbstractService<RmdSpaceGroupModel>
    {
        public IReadOnlyList<RmdSpaceGroupModel> GetByShopID(ServerIdentifier server_id, RowIdentifier shop_id)
        {
            var result = _getSelect().Where(row => row.rmd_space_group_shop_id == shop_id).ExecuteQuery();

            // The server filter is applied in memory after the query; passing
            // ServerIdentifier.Null returns the shop's groups from every server.
            if (server_id != ServerIdentifier.Null)
            {
                result = result.Where(row => row.server_id == server_id).ToImmutableArray();
            }

            return result;
        }
    }
}
