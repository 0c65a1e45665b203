/*
 * Maps a user row onto typed column properties and turns it into a server-specific user record.
 * ToStandardUser takes this user's own role, company, group and team columns and merges them with
 * those of every user-to-tenant row fetched for the user on its server. It splits comma lists and
 * normalizes case along the way. The class also derives sort, display and search text from the
 * name fields, with display formatting handed to UserService. The sort key is computed once and
 * kept in a private field.
 */
using System;
using System.Linq;

using ALVITIA.Standard.Attributes;
using ALVITIA.Standard;
using ALVITIA.Framework;
using ALVITIA.Retail;
using ALVITIA.Localization;
using ALVITIA.DatabaseSchema;
using Newtonsoft.Json;
using ALVITIA.Services;
using ALVITIA.Standard.JsonConverters;
using ALVITIA.Logging;

namespace ALVITIA.Models
{
    [Table(UserTable.TableString)]
    public sealed class UserModel : Model<UserTable>
    {
        /// <summary>
        /// Filled on the first SortName read and not reset by any setter in this class, so SortName
        /// keeps reflecting the names as they were at that first read.
        /// </summary>
        private string? _sortName;

        /// <summary>
        /// Returns null when GetServer yields no server, and also when the user-to-tenant lookup
        /// yields null, which is logged as fatal with the stack trace. The cached flag is passed
        /// straight to User2tenantService.GetByUserId.
        /// </summary>
        public IServerSpecificUser? ToStandardUser(bool cached)
        {
            var server = this.GetServer();
            if (server == null)
            {
                return null;
            }

            var serverId = this.server_id;
            var tenantId = server.TenantId;
            var userId = this.id;

            // Fetches every user-to-tenant row for this user id on the resolved server. Those rows
            // supply the tenant-level role, company, group and team values merged below.
            var user2tenants = _wrapper.Get<User2tenantService>().GetByUserId(server, userId, cached);
            if (user2tenants == null)
            {
                Log.Fatal($"user2tenants is null. This should never happen. {Environment.StackTrace}");
                return null;
            }

            // Roles, companies, groups and teams use the same pipeline: this user's own column
            // comes first, then each tenant row's column, empty entries are dropped, each entry is
            // split on commas, and empty pieces are dropped again. Roles, groups and teams are
            // lowercased and companies uppercased. For example, user_role "Admin,Clerk" plus a
            // tenant role "manager," gives ["admin","clerk","manager"]. Duplicates are kept and
            // pieces are not trimmed, so "a, b" gives "a" and " b". The four name slots and two
            // hashes are copied in fixed order, empty ones included.
            var impl = new ServerSpecificUser
            {
                server_id = serverId,
                user_id = this.id,
                user_guid = this.guid ?? string.Empty,
                user_roles = new[] { this.user_role }.Concat(user2tenants.Select(u2t => u2t.user2tenant_user_role)).Where(r => !string.IsNullOrEmpty(r)).SelectMany(r => r.Split(',')).Where(r => !string.IsNullOrEmpty(r)).Select(r => r.ToLower()).ToEquatableList(),
                user_companies = new[] { this.user_company ?? string.Empty }.Concat(user2tenants.Select(u2t => u2t.user2tenant_user_company)).Where(r => !string.IsNullOrEmpty(r)).SelectMany(r => r.Split(',')).Where(r => !string.IsNullOrEmpty(r)).Select(r => r.ToUpper()).ToEquatableList(),
                user_names = new EquatableList<string> { this.user_name, this.user_name_alias, this.user_name_alias2, this.user_name_alias3 },
                user_pass_hashes = new EquatableList<string> { this.user_pass_hash, this.user_pass_hash2 },
                user_email = this.user_email ?? string.Empty,
                user_cellphone = this.user_cellphone ?? string.Empty,
                user_phone = this.user_phone ?? string.Empty,
                user_first = this.user_first ?? string.Empty,
                user_last = this.user_last ?? string.Empty,
                user_pseudonym = this.user_pseudonym ?? string.Empty,
                user_groups = new[] { this.user_group }.Concat(user2tenants.Select(u2t => u2t.user2tenant_user_group)).Where(r => !string.IsNullOrEmpty(r)).SelectMany(r => r.Split(',')).Where(r => !string.IsNullOrEmpty(r)).Select(r => r.ToLower()).ToEquatableList(),
                user_teams = new[] { this.user_team }.Concat(user2tenants.Select(u2t => u2t.user2tenant_user_team)).Where(r => !string.IsNullOrEmpty(r)).SelectMany(r => r.Split(',')).Where(r => !string.IsNullOrEmpty(r)).Select(r => r.ToLower()).ToEquatableList(),
                user_addr_street = this.user_addr_street ?? string.Empty,
                user_addr_zip = this.user_addr_zip ?? string.Empty,
                user_addr_city = this.user_addr_city ?? string.Empty,
                user_division_cluster_ids = this.user_division_cluster_ids.ParseIds(),
                user_division_ids = (this.user_division_ids?.NullIfEmpty() ?? this.user_devision_default?.NullIfEmpty() ?? string.Empty).ParseIds(),
                user_division_sub_ids = this.user_division_sub_ids.ParseIds(),
                user_inactivity_timeout_app = this.user_inactivity_timeout_app,
            };
            return impl;
        }

        /// <summary>
        /// The text shows only whether a password hash is set, never the hash itself.
        /// </summary>
        public override string ToString()
        {
            // Only the first hash is masked; user_pass_hash2 is left out of the text entirely.
            return $"[{nameof(UserModel)}: user_id={id}, user_guid={guid}, user_role={user_role}, user_company={user_company}, user_name={user_name}, user_pass_hash={(string.IsNullOrEmpty(user_pass_hash) ? string.Empty : "***")}, user_email={user_email}, user_phone={user_phone}, user_cellphone={user_cellphone}, user_first={user_first}, user_last={user_last}, user_pseudonym={user_pseudonym}]";
        }

        [JsonProperty(PropertyName = UserTable.dummy1), Column(UserTable.dummy1)]
        public string dummy1
        {
            get => this.GetPropertyValue<string>(UserTable.dummy1) ?? string.Empty;
            set => this.SetPropertyValue(UserTable.dummy1, value);
        }

        /// <summary>
        /// Stored and serialized like the other columns; ToStandardUser does not copy shop_id into
        /// the server-specific user.
        /// </summary>
        [JsonProperty(PropertyName = UserTable.shop_id), Column(UserTable.shop_id), Indexed]
        public RowIdentifier shop_id
        {
            get => GetPropertyValue<RowIdentifier>(UserTable.shop_id);
            set => SetPropertyValue(UserTable.shop_id, value);
        }

        [JsonProperty(PropertyName = UserTable.user_addr_city), Column(UserTable.user_addr_city)]
        public string user_addr_city
        {
            get => GetPropertyValue<string>(UserTable.user_addr_city) ?? string.Empty;
            set => SetPropertyValue(UserTable.user_addr_city, value);
        }

        [JsonProperty(PropertyName = UserTable.user_addr_street), Column(UserTable.user_addr_street)]
        public string user_addr_street
        {
            get => GetPropertyValue<string>(UserTable.user_addr_street) ?? string.Empty;
            set => SetPropertyValue(UserTable.user_addr_street, value);
        }

        [JsonProperty(PropertyName = UserTable.user_addr_zip), Column(UserTable.user_addr_zip)]
        public string user_addr_zip
        {
            get => GetPropertyValue<string>(UserTable.user_addr_zip) ?? string.Empty;
            set => SetPropertyValue(UserTable.user_addr_zip, value);
        }

        [JsonProperty(PropertyName = UserTable.user_cellphone), Column(UserTable.user_cellphone)]
        public string user_cellphone
        {
            get => GetPropertyValue<string>(UserTable.user_cellphone) ?? string.Empty;
            set => SetPropertyValue(UserTable.user_cellphone, value);
        }

        [JsonProperty(PropertyName = UserTable.user_company), Column(UserTable.user_company)]
        public string user_company
        {
            get => GetPropertyValue<string>(UserTable.user_company) ?? string.Empty;
            set => SetPropertyValue(UserTable.user_company, value);
        }

        /// <summary>
        /// The column name is spelled as it stands. ToStandardUser falls back to this value for the
        /// division ids when user_division_ids is empty.
        /// </summary>
        [JsonProperty(PropertyName = UserTable.user_devision_default), Column(UserTable.user_devision_default)]
        public string user_devision_default
        {
            get => GetPropertyValue<string>(UserTable.user_devision_default) ?? string.Empty;
            set => SetPropertyValue(UserTable.user_devision_default, value);
        }

        /// <summary>
        /// Stored as one string. ToStandardUser turns it into ids with ParseIds, and the same
        /// conversion is applied to user_division_ids and user_division_sub_ids.
        /// </summary>
        [JsonProperty(PropertyName = UserTable.user_division_cluster_ids), Column(UserTable.user_division_cluster_ids)]
        public string user_division_cluster_ids
        {
            get => GetPropertyValue<string>(UserTable.user_division_cluster_ids) ?? string.Empty;
            set => SetPropertyValue(UserTable.user_division_cluster_ids, value);
        }

        [JsonProperty(PropertyName = UserTable.user_division_ids), Column(UserTable.user_division_ids)]
        public string user_division_ids
        {
            get => GetPropertyValue<string>(UserTable.user_division_ids) ?? string.Empty;
            set => SetPropertyValue(UserTable.user_division_ids, value);
        }

        [JsonProperty(PropertyName = UserTable.user_division_sub_ids), Column(UserTable.user_division_sub_ids)]
        public string user_division_sub_ids
        {
            get => GetPropertyValue<string>(UserTable.user_division_sub_ids) ?? string.Empty;
            set => SetPropertyValue(UserTable.user_division_sub_ids, value);
        }

        [JsonProperty(PropertyName = UserTable.user_email), Column(UserTable.user_email)]
        public string user_email
        {
            get => GetPropertyValue<string>(UserTable.user_email) ?? string.Empty;
            set => SetPropertyValue(UserTable.user_email, value);
        }

        [JsonProperty(PropertyName = UserTable.user_first), Column(UserTable.user_first)]
        public string user_first
        {
            get => GetPropertyValue<string>(UserTable.user_first) ?? string.Empty;
            set => SetPropertyValue(UserTable.user_first, value);
        }

        [JsonProperty(PropertyName = UserTable.user_group), Column(UserTable.user_group)]
        public string user_group
        {
            get => GetPropertyValue<string>(UserTable.user_group) ?? string.Empty;
            set => SetPropertyValue(UserTable.user_group, value);
        }

        /// <summary>
        /// UnsignedIntConverter handles the JSON side, and ToStandardUser copies the value
        /// unchanged into the server-specific user.
        /// </summary>
        [JsonProperty(PropertyName = UserTable.user_inactivity_timeout_app), Column(UserTable.user_inactivity_timeout_app), JsonConverter(typeof(UnsignedIntConverter))]
        public uint user_inactivity_timeout_app
        {
            get => GetPropertyValue<uint>(UserTable.user_inactivity_timeout_app);
            set => SetPropertyValue(UserTable.user_inactivity_timeout_app, value);
        }

        [JsonProperty(PropertyName = UserTable.user_last), Column(UserTable.user_last)]
        public string user_last
        {
            get => GetPropertyValue<string>(UserTable.user_last) ?? string.Empty;
            set => SetPropertyValue(UserTable.user_last, value);
        }

        /// <summary>
        /// The login name and its three aliases all go, in this order, into the user_names list
        /// built by ToStandardUser.
        /// </summary>
        [JsonProperty(PropertyName = UserTable.user_name), Column(UserTable.user_name), Indexed]
        public string user_name
        {
            get => GetPropertyValue<string>(UserTable.user_name) ?? string.Empty;
            set => SetPropertyValue(UserTable.user_name, value);
        }

        [JsonProperty(PropertyName = UserTable.user_name_alias), Column(UserTable.user_name_alias), Indexed]
        public string user_name_alias
        {
            get => GetPropertyValue<string>(UserTable.user_name_alias) ?? string.Empty;
            set => SetPropertyValue(UserTable.user_name_alias, value);
        }

        [JsonProperty(PropertyName = UserTable.user_name_alias2), Column(UserTable.user_name_alias2), Indexed]
        public string user_name_alias2
        {
            get => GetPropertyValue<string>(UserTable.user_name_alias2) ?? string.Empty;
            set => SetPropertyValue(UserTable.user_name_alias2, value);
        }

        [JsonProperty(PropertyName = UserTable.user_name_alias3), Column(UserTable.user_name_alias3), Indexed]
        public string user_name_alias3
        {
            get => GetPropertyValue<string>(UserTable.user_name_alias3) ?? string.Empty;
            set => SetPropertyValue(UserTable.user_name_alias3, value);
        }

        /// <summary>
        /// Both hash columns are copied into user_pass_hashes, first this one and then
        /// user_pass_hash2, even when a slot is empty.
        /// </summary>
        [JsonProperty(PropertyName = UserTable.user_pass_hash), Column(UserTable.user_pass_hash)]
        public string user_pass_hash
        {
            get => GetPropertyValue<string>(UserTable.user_pass_hash) ?? string.Empty;
            set => SetPropertyValue(UserTable.user_pass_hash, value);
        }

        [JsonProperty(PropertyName = UserTable.user_pass_hash2), Column(UserTable.user_pass_hash2)]
        public string user_pass_hash2
        {
            get => GetPropertyValue<string>(UserTable.user_pass_hash2) ?? string.Empty;
            set => SetPropertyValue(UserTable.user_pass_hash2, value);
        }

        /// <summary>
        /// Read and written like the other uint column, but ToStandardUser does not carry it into
        /// the server-specific user.
        /// </summary>
        [JsonProperty(PropertyName = UserTable.user_pass_is_expired), Column(UserTable.user_pass_is_expired), JsonConverter(typeof(UnsignedIntConverter))]
        public uint user_pass_is_expired
        {
            get => GetPropertyValue<uint>(UserTable.user_pass_is_expired);
            set => SetPropertyValue(UserTable.user_pass_is_expired, value);
        }

        [JsonProperty(PropertyName = UserTable.user_phone), Column(UserTable.user_phone)]
        public string user_phone
        {
            get => GetPropertyValue<string>(UserTable.user_phone) ?? string.Empty;
            set => SetPropertyValue(UserTable.user_phone, value);
        }

        [JsonProperty(PropertyName = UserTable.user_pseudonym), Column(UserTable.user_pseudonym)]
        public string user_pseudonym
        {
            get => GetPropertyValue<string>(UserTable.user_pseudonym) ?? string.Empty;
            set => SetPropertyValue(UserTable.user_pseudonym, value);
        }

        /// <summary>
        /// A single column may hold several comma-separated roles; ToStandardUser splits and
        /// lowercases them.
        /// </summary>
        [JsonProperty(PropertyName = UserTable.user_role), Column(UserTable.user_role)]
        public string user_role
        {
            get => GetPropertyValue<string>(UserTable.user_role) ?? string.Empty;
            set => SetPropertyValue(UserTable.user_role, value);
        }

        [JsonProperty(PropertyName = UserTable.user_team), Column(UserTable.user_team)]
        public string user_team
        {
            get => GetPropertyValue<string>(UserTable.user_team) ?? string.Empty;
            set => SetPropertyValue(UserTable.user_team, value);
        }

        public UserModel(ModelParameters parameters)
            : base(parameters)
        {

        }

        private UserModel()
            : base(new ModelParameters { Mode = ModelCreationMode.OwnedEmpty })
        {
        }

        [JsonConstructor]
        private UserModel(
            [JsonProperty(PropertyName = nameof(server_id))] ServerIdentifier server_id,
            [JsonProperty(PropertyName = nameof(id))] RowIdentifier id) :
            base(new ModelParameters { Mode = ModelCreationMode.OwnedLookup, server_id = server_id, id = id })
        {
        }

        /// <summary>
        /// Both display names come from UserService.FormatUser with an empty second argument,
        /// differing only in the LONG or SHORT format type.
        /// </summary>
        protected override string _getDisplayNameLong()
            => Wrapper.Get<UserService>().FormatUser(this, "", UserFormatType.LONG);

        protected override string _getDisplayNameShort()
            => Wrapper.Get<UserService>().FormatUser(this, "", UserFormatType.SHORT);

        /// <summary>
        /// When user_last is null or whitespace the first name is replaced by "zzzz", so such users
        /// get a key such as "zzzz" that sorts after most real names. Otherwise the key is first
        /// name followed by last name, e.g. "Anna" and "Berg" give "AnnaBerg". This means sorting
        /// is by first name before last name.
        /// </summary>
        [JsonIgnore]
        public string SortName => (this._sortName is not null)
            ? this._sortName
            : (this._sortName = ((string.IsNullOrWhiteSpace(user_last) ? "zzzz" : user_first) + user_last));

        /// <summary>
        /// Falls back to user_name unless both first and last name are non-empty. "Anna" and "Berg"
        /// give "Anna Berg", while "Anna" with an empty last name gives user_name. If the joined
        /// text trims to nothing, user_name is used as well.
        /// </summary>
        [JsonIgnore]
        public string FormattedNameOnlyRoot =>
            string.IsNullOrEmpty(user_first) || string.IsNullOrEmpty(user_last)
            ? user_name
            : ((user_first + " " + user_last).Trim().NullIfEmpty() ?? user_name);

        /// <summary>
        /// The fields are joined with no separator and trimmed only at the ends, so a search match
        /// can span two adjacent fields.
        /// </summary>
        protected override string _getSearchLabel()
            => $"{this.user_name}{this.user_first}{this.user_last}{this.user_pseudonym}{this.id}{this.user_company}{this.user_role}".Trim();
    }
}
