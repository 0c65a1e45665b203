using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using ALVITIA.Models;
using ALVITIA.Standard;

namespace ALVITIA.Framework
{
    /// <summary>
    /// The users of all servers as one User each: the user rows with the same guid, one per
    /// server, joined. The default company and role are those of the first server's row.
    /// </summary>
    public sealed class StandardUserService : BaseService
    {
        public IReadOnlyList<User> AllUsers => _buildUsers(_wrapper.Get<UserService>().GetAllUnfiltered());

        public User GetUserByGuid(string guid)
        {
            if (string.IsNullOrEmpty(guid))
            {
                return null;
            }
            return _buildUsers(_wrapper.Get<UserService>().GetBy(u => u.guid == guid)).FirstOrDefault();
        }

        public IReadOnlyList<User> GetUsersByGuids(IEnumerable<string> guids)
        {
            var wanted = guids.Where(g => !string.IsNullOrEmpty(g)).ToImmutableHashSet();
            return AllUsers.Where(u => wanted.Contains(u.user_guid)).ToImmutableArray();
        }

        /// <summary>
        /// Users any of whose names (on any server) equals one of the names, ignoring case.
        /// </summary>
        public IReadOnlyList<User> GetUsersByNames(IEnumerable<string> names)
        {
            var wanted = names.Where(n => !string.IsNullOrEmpty(n)).Select(n => n.ToLowerInvariant()).ToImmutableHashSet();
            return AllUsers
                .Where(u => u.ServerSpecificUsers.Any(su => su.user_names.Any(n => !string.IsNullOrEmpty(n) && wanted.Contains(n.ToLowerInvariant()))))
                .ToImmutableArray();
        }

        private IReadOnlyList<User> _buildUsers(IEnumerable<UserModel> rows)
        {
            return rows
                .Where(row => !string.IsNullOrEmpty(row.guid))
                .GroupBy(row => row.guid)
                .Select(g =>
                {
                    var server_users = g.Select(row => row.ToStandardUser(true)).Where(su => su != null).ToImmutableArray();
                    var first = server_users.FirstOrDefault();
                    return new User(_wrapper, server_users, first?.user_companies.FirstOrDefault(), first?.user_roles.FirstOrDefault());
                })
                .Where(u => !u.is_empty)
                .ToImmutableArray();
        }
    }
}
