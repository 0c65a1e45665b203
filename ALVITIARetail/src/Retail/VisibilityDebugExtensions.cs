/*
 * Filters all users by an optional company and role, groups users sharing a default company, roles
 * and division ids, and returns one row per group built from its first user, with the current
 * user's group sorted first.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using ALVITIA.Framework;

namespace ALVITIA.Retail
{
	internal static class VisibilityDebugExtensions
	{
		internal static System.Collections.Immutable.ImmutableArray<(string user_company_default, string roles, string users, ALVITIA.Standard.User first_user)> GroupUsers(Wrapper wrapper, string user_company, string user_role)
		{
			IReadOnlyList<ALVITIA.Standard.User> all =
				wrapper.Get<Framework.StandardUserService>().AllUsers;
			ALVITIA.Framework.UserService user_service =
				wrapper.Get<Framework.UserService>();
			ALVITIA.Standard.IUser current_user = wrapper.AuthenticationDetails.CurrentUser;
			IEnumerable<ALVITIA.Standard.User> users = all;
			// A null or empty filter leaves the set unfiltered.
			if (!string.IsNullOrEmpty(user_company))
			{
				users = users.Where(u => u.Companies.Contains(user_company));
			}
			if (!string.IsNullOrEmpty(user_role))
			{
				users = users.Where(u => u.HasRole(user_role));
			}
			// The sort key starts with "1" only when the group's first user is the same object as
			// the current user, else "2", so that group leads and the rest sort as text.
			return (from g in users.GroupBy(u => string.Concat(u.user_company_default, u.Roles.Join(","), u.user_division_ids.Join(","))) let first = g.First() select (user_company_default: first.user_company_default, roles: first.Roles.Join(","), users: first.user_division_ids.Values.SelectMany(i => i).OrderBy(i => i).Join(","), first_user: first) into t orderby ((object)t.Item4 == current_user ? 1 : 2) + " " + t.user_company_default + " " + t.roles + " " + t.users
					select t).ToImmutableArray();
		}
	}
}
