using System.Collections.Generic;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Standard;

namespace ALVITIA.Retail
{
    /// <summary>
    /// Service for the links of users to tenants; a user's link rows add roles, companies, groups
    /// and teams to those of the user row.
    /// </summary>
    public sealed class User2tenantService : AbstractService<User2tenantModel>
    {
        /// <summary>
        /// The links of the user stored on the server; from the table cache when cached, else read
        /// from the database. Never null.
        /// </summary>
        public IReadOnlyList<User2tenantModel> GetByUserId(Server server, RowIdentifier user_id, bool cached)
        {
            var server_id = server.ServerId;
            if (cached)
            {
                return CachedData.GetBy(row => row.server_id == server_id && row.user2tenant_user_id == user_id);
            }
            return GetBy(server_id, row => row.user2tenant_user_id == user_id);
        }
    }
}
