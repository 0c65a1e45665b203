/*
 * Declares the user_visibility table for UserVisibilityModel. Its columns fall into three groups:
 * UInt32 permission-style columns, UInt32 importance and order values, and string columns. The
 * string columns hold a rule and describe a source and a target by company, role and division ids.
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
    public sealed class UserVisibilityTable : Table
    {
        public UserVisibilityTable() : base("user_visibility", typeof(UserVisibilityModel))
        {
            // All ten can_* columns are UInt32, the type other models here use for flag columns
            // such as user_address_is_current.
            AddMapping("user_visibility_can_contact_cellphone", typeof(UInt32));
            AddMapping("user_visibility_can_contact_email", typeof(UInt32));
            AddMapping("user_visibility_can_contact_phone", typeof(UInt32));
            AddMapping("user_visibility_can_edit", typeof(UInt32));
            AddMapping("user_visibility_can_enumerate", typeof(UInt32));
            AddMapping("user_visibility_can_see_company", typeof(UInt32));
            AddMapping("user_visibility_can_see_details", typeof(UInt32));
            AddMapping("user_visibility_can_see_name", typeof(UInt32));
            AddMapping("user_visibility_can_see_team", typeof(UInt32));
            AddMapping("user_visibility_can_see_todo", typeof(UInt32));
            AddMapping("user_visibility_importance", typeof(UInt32));
            AddMapping("user_visibility_order", typeof(UInt32));
            AddMapping("user_visibility_rule", typeof(String));
            // Division ids are mapped as String here, unlike the RowIdentifier ids that the models
            // use for row links.
            AddMapping("user_visibility_source_division_cluster_id", typeof(String));
            AddMapping("user_visibility_source_division_id", typeof(String));
            AddMapping("user_visibility_source_division_sub_id", typeof(String));
            AddMapping("user_visibility_source_user_company", typeof(String));
            AddMapping("user_visibility_source_user_role", typeof(String));
            // The target columns mirror the five source columns, name for name.
            AddMapping("user_visibility_target_division_cluster_id", typeof(String));
            AddMapping("user_visibility_target_division_id", typeof(String));
            AddMapping("user_visibility_target_division_sub_id", typeof(String));
            AddMapping("user_visibility_target_user_company", typeof(String));
            AddMapping("user_visibility_target_user_role", typeof(String));
        }
    }
}
