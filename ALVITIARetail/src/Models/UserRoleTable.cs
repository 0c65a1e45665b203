/*
 * Declares the user_role table for UserRoleModel with two string columns, a key and a title,
 * registered through AddMapping.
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
    public sealed class UserRoleTable : Table
    {
        public UserRoleTable() : base("user_role", typeof(UserRoleModel))
        {
            AddMapping("user_role_key", typeof(String));
            AddMapping("user_role_title", typeof(String));
        }
    }
}
