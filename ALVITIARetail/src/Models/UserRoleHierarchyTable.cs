/*
 * Declares the user_role_hierarchy columns for UserRoleHierarchyModel: a user role, a target user
 * role and a user company, all mapped as strings.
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
    public sealed partial class UserRoleHierarchyTable : Table
    {
        public UserRoleHierarchyTable() : base("user_role_hierarchy", typeof(UserRoleHierarchyModel))
        {
            AddMapping("user_role_hierarchy_target_user_role", typeof(String));
            AddMapping("user_role_hierarchy_user_company", typeof(String));
            AddMapping("user_role_hierarchy_user_role", typeof(String));
        }
    }
}
