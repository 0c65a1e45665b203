using System.Collections.Immutable;

namespace ALVITIA.Standard
{
    /// <summary>
    /// A user as the servers know them: one <see cref="IServerSpecificUser"/> per server, and the
    /// values across servers.
    /// </summary>
    public interface IUser
    {
        /// <summary>
        /// True for the user nobody is logged in as.
        /// </summary>
        bool is_empty { get; }

        IReadOnlyList<IServerSpecificUser> ServerSpecificUsers { get; }

        /// <summary>
        /// The servers on which the user has a role.
        /// </summary>
        ImmutableArray<ServerIdentifier> allowed_server_ids { get; }

        string user_guid { get; }
        ServerSpecificValues<RowIdentifier> user_ids { get; }
        ServerSpecificValues<string> user_names { get; }
        ServerSpecificLists<RowIdentifier> user_division_cluster_ids { get; }
        ServerSpecificLists<RowIdentifier> user_division_ids { get; }
        ServerSpecificLists<RowIdentifier> user_division_sub_ids { get; }
        RowIdentifier user_id_default { get; }
        string user_name_default { get; }
        string user_role_default { get; }
        string user_company_default { get; }
        string user_email { get; }

        /// <summary>
        /// The roles on all servers, lowercase.
        /// </summary>
        EquatableList<string> Roles { get; }

        EquatableList<string> Companies { get; }

        /// <summary>
        /// The companies under the name the server's user rows give them.
        /// </summary>
        EquatableList<string> user_companies => Companies;

        /// <summary>
        /// Whether the user has one of the roles (case does not matter).
        /// </summary>
        bool HasRole(params string[] roles);

        bool TryGetServerSpecificUser(ServerIdentifier server_id, out IServerSpecificUser user);
    }
}
