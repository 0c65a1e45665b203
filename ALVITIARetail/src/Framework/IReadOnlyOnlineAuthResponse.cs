/*
 * Read-only view of an online authentication result that spans several servers. It holds each
 * server's answer keyed by ServerIdentifier, plus user guid, existence, password and reachability
 * flags, both kinds of user objects, and a conversion to Connectivity.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Runtime.CompilerServices;
using ALVITIA.Crypto;
using ALVITIA.DatabaseSchema;
using ALVITIA.Exceptions;
using ALVITIA.Models;
using ALVITIA.Net;
using ALVITIA.Network.Http;
using ALVITIA.Standard;

namespace ALVITIA.Framework {
	#region IReadOnlyOnlineAuthResponse

	public interface IReadOnlyOnlineAuthResponse {
		string user_guid { get; }
		bool user_exists_somewhere { get; }
		bool is_password_correct_somewhere { get; }
		bool servers_reachable_all { get; }
		bool servers_reachable_atleast_one { get; }
		ImmutableDictionary<ServerIdentifier, IReadOnlyOnlineAuthResponseOfServer> server_responses { get; }
		IEnumerable<PhpUser> GetUserObjects();
		IEnumerable<IUser> GetStandardUserObjects();
		Connectivity ToConnectivity();
	}

	#endregion IReadOnlyOnlineAuthResponse
}
