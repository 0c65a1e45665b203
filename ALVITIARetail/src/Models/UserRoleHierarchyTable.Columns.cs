namespace ALVITIA.Models
{
    /// <summary>
    /// The names of the table and its columns, for the attributes and queries that name them.
    /// </summary>
    public sealed partial class UserRoleHierarchyTable
    {
        public const string TableString = "user_role_hierarchy";
        public const string user_role_hierarchy_target_user_role = "user_role_hierarchy_target_user_role";
        public const string user_role_hierarchy_user_company = "user_role_hierarchy_user_company";
        public const string user_role_hierarchy_user_role = "user_role_hierarchy_user_role";
    }
}
