/*
 * Lists the servers, or their ids, where the user's per-server record has at least one role.
 */
using ALVITIA.Standard;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace ALVITIA.Framework
{
	//
	// UserExtensions
	//
	public static class UserExtensions
	{
		#region Public methods
		//
		// GetAllowedServers
		//
		public static IEnumerable<Standard.Server> GetAllowedServers(Wrapper wrapper, IUser user)
		{
			// A null user gives an empty sequence instead of throwing.
			if (user == null) return ImmutableArray<Standard.Server>.Empty;

			// The query is lazy, so the filter and each Server.From call run every time the result
			// is enumerated.
			return user.ServerSpecificUsers
						.Where(u => u.user_roles.Any())
							.Select(u => Standard.Server.From(wrapper, u.server_id));
		}


		//
		// GetAllowedServerIds
		//
		public static IEnumerable<ServerIdentifier> GetAllowedServerIds(IUser user)
		{
			if (user == null) return ImmutableArray<ServerIdentifier>.Empty;

			return user.ServerSpecificUsers
						.Where(u => u.user_roles.Any())
							.Select(u => u.server_id);
		}
		#endregion
	}
}
