/*
 * Declares the columns of the user2tenant table and ties them to User2tenantModel. Each row pairs
 * a user row id with a tenant id, plus company, group, role and team strings.
 */
using System;
using System.Security;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
using ALVITIA.DatabaseSchema;
using ALVITIA.Retail;
using Newtonsoft.Json;

namespace ALVITIA.Models
{
    public sealed partial class User2tenantTable : Table
    {
        public User2tenantTable() : base("user2tenant", typeof(User2tenantModel))
        {
            // The tenant column is typed TenantIdentifier, while the user column below uses
            // RowIdentifier.
            AddMapping("user2tenant_tenant_id", typeof(TenantIdentifier));
            AddMapping("user2tenant_user_company", typeof(String));
            AddMapping("user2tenant_user_group", typeof(String));
            AddMapping("user2tenant_user_id", typeof(RowIdentifier));
            AddMapping("user2tenant_user_role", typeof(String));
            AddMapping("user2tenant_user_team", typeof(String));
        }
    }
}
