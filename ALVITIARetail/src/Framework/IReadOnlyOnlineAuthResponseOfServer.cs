/*
 * Read-only answer from one server: the Server, the user's existence and password result, the user
 * in two object forms, and the tenant ids with each tenant's role names.
 */
using ALVITIA.Exceptions;
using ALVITIA.Standard;

namespace ALVITIA.Framework {
	public interface IReadOnlyOnlineAuthResponseOfServer {
		Server server { get; }
		string user_guid { get; }
		bool user_exists { get; }
		bool is_password_correct { get; }
		PhpUser user_object { get; }
		IUser standard_user { get; }
		System.Collections.Immutable.ImmutableArray<TenantIdentifier> tenant_ids { get; }
		System.Collections.Immutable.ImmutableDictionary<TenantIdentifier, System.Collections.Immutable.ImmutableArray<string>> tenant_ids2user_roles { get; }
	}
}
