/*
 * Maps one row of the user role hierarchy table onto three string properties: a user role, a
 * target user role and a company. Each property reads and writes the base model's column store
 * under the table's column-name constant, and a null stored value reads back as an empty string.
 * Instances are created from framework parameters, as an empty owned model, or through the JSON
 * constructor, which looks up the row by server id and row id.
 */
using Newtonsoft.Json;

using ALVITIA.Standard.Attributes;
using ALVITIA.Standard;
using ALVITIA.Framework;
using ALVITIA.DatabaseSchema;
using ALVITIA.Localization;
using ALVITIA.ViewModels.PropertyValueEditors;
using ALVITIA.Forms.PropertyValueEditors;

namespace ALVITIA.Models
{
    [Table(UserRoleHierarchyTable.TableString)]
    public sealed class UserRoleHierarchyModel : Model<UserRoleHierarchyTable>
    {
        public UserRoleHierarchyModel(ModelParameters parameters)
            : base(parameters)
        {

        }

        private UserRoleHierarchyModel()
            : base(new ModelParameters { Mode = ModelCreationMode.OwnedEmpty })
        {
            
        }

        /// <summary>
        /// Newtonsoft.Json passes only server_id and id here to open the row in OwnedLookup mode.
        /// It then fills the three role and company columns through their JsonProperty-tagged
        /// setters.
        /// </summary>
        [JsonConstructor]
        private UserRoleHierarchyModel(
            [JsonProperty(PropertyName = nameof(server_id))] ServerIdentifier server_id,
            [JsonProperty(PropertyName = nameof(id))] RowIdentifier id) :
            base(new ModelParameters { Mode = ModelCreationMode.OwnedLookup, server_id = server_id, id = id })
        {

        }

        [Column(UserRoleHierarchyTable.user_role_hierarchy_target_user_role), JsonProperty(PropertyName = UserRoleHierarchyTable.user_role_hierarchy_target_user_role)]
        public string user_role_hierarchy_target_user_role
        {
            // The getter never returns null; the setter stores the given value unchanged.
            get => GetPropertyValue<string>(UserRoleHierarchyTable.user_role_hierarchy_target_user_role) ?? string.Empty;
            set => SetPropertyValue(UserRoleHierarchyTable.user_role_hierarchy_target_user_role, value);
        }

        [Column(UserRoleHierarchyTable.user_role_hierarchy_user_company), JsonProperty(PropertyName = UserRoleHierarchyTable.user_role_hierarchy_user_company)]
        public string user_role_hierarchy_user_company
        {
            get => GetPropertyValue<string>(UserRoleHierarchyTable.user_role_hierarchy_user_company) ?? string.Empty;
            set => SetPropertyValue(UserRoleHierarchyTable.user_role_hierarchy_user_company, value);
        }

        [Column(UserRoleHierarchyTable.user_role_hierarchy_user_role), JsonProperty(PropertyName = UserRoleHierarchyTable.user_role_hierarchy_user_role)]
        public string user_role_hierarchy_user_role
        {
            get => GetPropertyValue<string>(UserRoleHierarchyTable.user_role_hierarchy_user_role) ?? string.Empty;
            set => SetPropertyValue(UserRoleHierarchyTable.user_role_hierarchy_user_role, value);
        }
    }
}
