using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using ALVITIA.Network.Http;
using ALVITIA.Standard;

namespace ALVITIA.Framework
{
    /// <summary>
    /// Result of an online authentication on all servers; OnlineAuthenticationService fills it
    /// server by server.
    /// </summary>
    public sealed class OnlineAuthResponse : IReadOnlyOnlineAuthResponse
    {
        public string user_guid => server_responses.Values.FirstOrDefault(r => r != null && !string.IsNullOrEmpty(r.user_guid))?.user_guid;
        public bool user_exists_somewhere { get; set; }
        public bool is_password_correct_somewhere { get; set; }
        public bool servers_reachable_all { get; set; }
        public bool servers_reachable_atleast_one { get; set; }
        public ImmutableDictionary<ServerIdentifier, IReadOnlyOnlineAuthResponseOfServer> server_responses { get; set; } = ImmutableDictionary<ServerIdentifier, IReadOnlyOnlineAuthResponseOfServer>.Empty;

        public IEnumerable<PhpUser> GetUserObjects()
        {
            return server_responses.Values.Where(r => r?.user_object != null).Select(r => r.user_object);
        }

        public IEnumerable<IUser> GetStandardUserObjects()
        {
            return server_responses.Values.Where(r => r?.standard_user != null).Select(r => r.standard_user);
        }

        /// <summary>
        /// No answering server gives no connection; then a missing user, a wrong password and an
        /// expired password are told apart, in this order.
        /// </summary>
        public Connectivity ToConnectivity()
        {
            if (!servers_reachable_atleast_one)
            {
                return new Connectivity { NetworkStatus = NetworkStatus.NoConnection, Message = "no server answered" };
            }
            if (!user_exists_somewhere)
            {
                return new Connectivity { NetworkStatus = NetworkStatus.Success, NotAuthenticated = true, NotAuthenticatedMissingUser = true, Message = "user does not exist" };
            }
            if (!is_password_correct_somewhere)
            {
                return new Connectivity { NetworkStatus = NetworkStatus.Success, NotAuthenticated = true, NotAuthenticatedWrongPassword = true, Message = "password is not correct" };
            }
            if (GetUserObjects().Any(u => u.user_pass_is_expired != 0))
            {
                return new Connectivity { NetworkStatus = NetworkStatus.Success, PasswordExpired = true, Message = "password is expired" };
            }
            return new Connectivity { Ok = true, NetworkStatus = NetworkStatus.Success };
        }
    }
}
