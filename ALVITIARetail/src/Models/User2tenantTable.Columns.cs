namespace ALVITIA.Models
{
    /// <summary>
    /// The names of the table and its columns, for the attributes and queries that name them.
    /// </summary>
    public sealed partial class User2tenantTable
    {
        public const string TableString = "user2tenant";
        public const string user2tenant_tenant_id = "user2tenant_tenant_id";
        public const string user2tenant_user_company = "user2tenant_user_company";
        public const string user2tenant_user_group = "user2tenant_user_group";
        public const string user2tenant_user_id = "user2tenant_user_id";
        public const string user2tenant_user_role = "user2tenant_user_role";
        public const string user2tenant_user_team = "user2tenant_user_team";
    }
}
