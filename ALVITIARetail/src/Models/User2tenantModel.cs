/*
 * Maps one user-to-tenant row onto typed properties. Each property reads and writes the base
 * model's column store under the table's column-name constant. A row links a user id to a tenant
 * id and carries the role, company, group and team that apply to that user there. GetServerId and
 * GetServer resolve the tenant to a server by scanning every server the ServerService returns, and
 * GetUser follows the user id to the related UserModel. ToString calls GetServerId, so formatting
 * an instance runs that scan as well.
 */
using System.Linq;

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
    [Table(User2tenantTable.TableString)]
    public sealed class User2tenantModel : Model<User2tenantTable>
    {
        /// <summary>
        /// Walks the servers in GetAll order and returns the id of the first one whose TenantId
        /// equals this row's tenant id. If two servers share a tenant, the earlier one wins. With
        /// no match the result is ServerIdentifier.NullValue rather than an exception.
        /// </summary>
        public ServerIdentifier GetServerId()
        {
            foreach (var server in _wrapper.Get<ServerService>().GetAll())
            {
                if (server.TenantId == this.user2tenant_tenant_id)
                {
                    return server.ServerId;
                }
            }

            return ServerIdentifier.NullValue;
        }

        /// <summary>
        /// Runs the same first-match scan as GetServerId but returns the whole Server, or null when
        /// no server carries this tenant id.
        /// </summary>
        public Server? GetServer()
        {
            foreach (var server in _wrapper.Get<ServerService>().GetAll())
            {
                if (server.TenantId == this.user2tenant_tenant_id)
                {
                    return server;
                }
            }

            return null;
        }

        public override string ToString() => $"server id = {GetServerId()}, tenant id = {user2tenant_tenant_id}, role = {user2tenant_user_role}, company = {user2tenant_user_company}";

        public User2tenantModel(ModelParameters parameters)
            : base(parameters)
        {

        }

        private User2tenantModel()
            : base(new ModelParameters { Mode = ModelCreationMode.OwnedEmpty })
        {
            
        }

        /// <summary>
        /// Only server_id and id arrive through this constructor, which opens the model in
        /// OwnedLookup mode for that row. Newtonsoft.Json then assigns the remaining column
        /// properties through their JsonProperty-tagged setters.
        /// </summary>
        [JsonConstructor]
        private User2tenantModel(
            [JsonProperty(PropertyName = nameof(server_id))] ServerIdentifier server_id,
            [JsonProperty(PropertyName = nameof(id))] RowIdentifier id) :
            base(new ModelParameters { Mode = ModelCreationMode.OwnedLookup, server_id = server_id, id = id })
        {

        }

        /// <summary>
        /// GetRelated is keyed by user2tenant_user_id. A null result or an empty sequence both give
        /// null, and when several users come back only the first is returned.
        /// </summary>
        public UserModel? GetUser()
        {
            var users = base.GetRelated<UserModel>(this.user2tenant_user_id);
            if (users == null)
            {
                return null!;
            }

            return users.FirstOrDefault();
        }

        [Column(User2tenantTable.user2tenant_tenant_id), JsonProperty(PropertyName = User2tenantTable.user2tenant_tenant_id)]
        public TenantIdentifier user2tenant_tenant_id
        {
            get => GetPropertyValue<TenantIdentifier>(User2tenantTable.user2tenant_tenant_id);
            set => SetPropertyValue(User2tenantTable.user2tenant_tenant_id, value);
        }

        [Column(User2tenantTable.user2tenant_user_company), JsonProperty(PropertyName = User2tenantTable.user2tenant_user_company)]
        public string user2tenant_user_company
        {
            // Like the other string columns, a null stored value reads as an empty string, while
            // the setter stores the value as given.
            get => GetPropertyValue<string>(User2tenantTable.user2tenant_user_company) ?? string.Empty;
            set => SetPropertyValue(User2tenantTable.user2tenant_user_company, value);
        }

        [Column(User2tenantTable.user2tenant_user_group), JsonProperty(PropertyName = User2tenantTable.user2tenant_user_group)]
        public string user2tenant_user_group
        {
            get => GetPropertyValue<string>(User2tenantTable.user2tenant_user_group) ?? string.Empty;
            set => SetPropertyValue(User2tenantTable.user2tenant_user_group, value);
        }

        [Column(User2tenantTable.user2tenant_user_id), JsonProperty(PropertyName = User2tenantTable.user2tenant_user_id)]
        public RowIdentifier user2tenant_user_id
        {
            get => GetPropertyValue<RowIdentifier>(User2tenantTable.user2tenant_user_id);
            set => SetPropertyValue(User2tenantTable.user2tenant_user_id, value);
        }

        [Column(User2tenantTable.user2tenant_user_role), JsonProperty(PropertyName = User2tenantTable.user2tenant_user_role)]
        public string user2tenant_user_role
        {
            get => GetPropertyValue<string>(User2tenantTable.user2tenant_user_role) ?? string.Empty;
            set => SetPropertyValue(User2tenantTable.user2tenant_user_role, value);
        }

        [Column(User2tenantTable.user2tenant_user_team), JsonProperty(PropertyName = User2tenantTable.user2tenant_user_team)]
        public string user2tenant_user_team
        {
            get => GetPropertyValue<string>(User2tenantTable.user2tenant_user_team) ?? string.Empty;
            set => SetPropertyValue(User2tenantTable.user2tenant_user_team, value);
        }
    }
}
