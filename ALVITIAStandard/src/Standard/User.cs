using System.Collections.Immutable;

namespace ALVITIA.Standard
{
    /// <summary>
    /// A user made of what each server knows about them (<see cref="IServerSpecificUser"/>); the
    /// default values are those of the first server.
    /// </summary>
    public sealed class User : IUser
    {
        private readonly global::Wrapper _wrapper;
        private readonly ImmutableArray<IServerSpecificUser> _users;

        /// <summary>
        /// A user from the servers' views; <paramref name="default_company"/> and
        /// <paramref name="default_role"/>, when null, are the first server's first company and role.
        /// </summary>
        public User(global::Wrapper wrapper, IEnumerable<IServerSpecificUser> server_specific_users, string default_company, string default_role)
        {
            _wrapper = wrapper;
            _users = (server_specific_users ?? Enumerable.Empty<IServerSpecificUser>()).Where(u => u != null).ToImmutableArray();

            user_ids = new ServerSpecificValues<RowIdentifier>(_users.Select(u => (u.server_id, u.user_id)));
            user_names = new ServerSpecificValues<string>(_users.SelectMany(u => u.user_names.Where(n => !string.IsNullOrEmpty(n)).Select(n => (u.server_id, n))), string.Empty);
            user_division_cluster_ids = _divisions(u => u.user_division_cluster_ids);
            user_division_ids = _divisions(u => u.user_division_ids);
            user_division_sub_ids = _divisions(u => u.user_division_sub_ids);
            Roles = _users.SelectMany(u => u.user_roles).Where(r => !string.IsNullOrEmpty(r)).Select(r => r.ToLowerInvariant()).Distinct().ToEquatableList();
            Companies = _users.SelectMany(u => u.user_companies).Where(c => !string.IsNullOrEmpty(c)).Distinct().ToEquatableList();
            allowed_server_ids = _users.Where(u => u.user_roles.Any(r => !string.IsNullOrEmpty(r))).Select(u => u.server_id).Distinct().ToImmutableArray();
            user_company_default = default_company ?? Companies.FirstOrDefault() ?? string.Empty;
            user_role_default = default_role ?? Roles.FirstOrDefault() ?? string.Empty;
        }

        /// <summary>
        /// Nobody: no server knows this user.
        /// </summary>
        public static User Empty(global::Wrapper wrapper) => new User(wrapper, null, null, null);

        /// <summary>
        /// One user of what several servers know about the same person (e.g. each server's answer
        /// to a login); null when none knows them.
        /// </summary>
        public static User Join(global::Wrapper wrapper, IEnumerable<IUser> users)
        {
            var server_specific_users = users.SelectMany(u => u.ServerSpecificUsers).ToImmutableArray();
            return server_specific_users.IsEmpty ? null : new User(wrapper, server_specific_users, null, null);
        }

        public bool is_empty => _users.IsEmpty;

        public IReadOnlyList<IServerSpecificUser> ServerSpecificUsers => _users;

        public ImmutableArray<ServerIdentifier> allowed_server_ids { get; }

        public string user_guid => _users.FirstOrDefault()?.user_guid ?? string.Empty;
        public ServerSpecificValues<RowIdentifier> user_ids { get; }
        public ServerSpecificValues<string> user_names { get; }
        public ServerSpecificLists<RowIdentifier> user_division_cluster_ids { get; }
        public ServerSpecificLists<RowIdentifier> user_division_ids { get; }
        public ServerSpecificLists<RowIdentifier> user_division_sub_ids { get; }
        public RowIdentifier user_id_default => user_ids.DefaultValue;
        public string user_name_default => user_names.DefaultValue;
        public string user_role_default { get; }
        public string user_company_default { get; }
        public string user_email => _first(u => u.user_email);
        public string user_first => _first(u => u.user_first);
        public string user_last => _first(u => u.user_last);
        public string user_phone => _first(u => u.user_phone);
        public string user_cellphone => _first(u => u.user_cellphone);
        public EquatableList<string> Roles { get; }
        public EquatableList<string> Companies { get; }

        public bool HasRole(params string[] roles)
        {
            return roles != null && roles.Any(role => Roles.Contains(role?.ToLowerInvariant()));
        }

        public bool TryGetServerSpecificUser(ServerIdentifier server_id, out IServerSpecificUser user)
        {
            user = _users.FirstOrDefault(u => u.server_id == server_id);
            return user != null;
        }

        /// <summary>
        /// The first value a server knows; empty when none does.
        /// </summary>
        private string _first(Func<IServerSpecificUser, string> value)
        {
            return _users.Select(value).FirstOrDefault(v => !string.IsNullOrEmpty(v)) ?? string.Empty;
        }

        private ServerSpecificLists<RowIdentifier> _divisions(Func<IServerSpecificUser, EquatableList<RowIdentifier>> ids)
        {
            return new ServerSpecificLists<RowIdentifier>(
                _users.Select(u => (u.server_id, (ids(u) ?? new EquatableList<RowIdentifier>()).ToImmutableArray())));
        }

        public override string ToString() => is_empty ? "[User: none]" : $"[User: {user_name_default} ({user_guid})]";
    }
}
