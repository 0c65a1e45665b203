using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using ALVITIA.Models;

namespace ALVITIA.Framework
{
    /// <summary>
    /// Service for user_role_hierarchy: which roles a role of a company stands above. UpdateHierarchy
    /// (run after a sync) rereads the rows into Hierarchy, keyed by (company, role).
    /// </summary>
    public sealed class UserRoleHierarchyService : AbstractService<UserRoleHierarchyModel>
    {
        public IReadOnlyDictionary<(string user_company, string user_role), ImmutableHashSet<string>> Hierarchy { get; private set; }
            = ImmutableDictionary<(string, string), ImmutableHashSet<string>>.Empty;

        public void UpdateHierarchy()
        {
            Hierarchy = GetAllUnfiltered()
                .GroupBy(row => (row.user_role_hierarchy_user_company, row.user_role_hierarchy_user_role))
                .ToImmutableDictionary(g => g.Key, g => g.Select(row => row.user_role_hierarchy_target_user_role).ToImmutableHashSet());
        }
    }
}
