using System.Collections.Immutable;
using ALVITIA.Network.Http;
using Newtonsoft.Json.Linq;

namespace ALVITIA.Standard
{
    /// <summary>
    /// The servers of the app: those the application names (<see cref="IApplicationInfo.GetStaticServers"/>)
    /// and, where it has dynamic servers, those the account server listed (kept in the settings). The setting
    /// <see cref="ServerUrlOverride"/> sends every server's requests to one URL (a test server).
    /// </summary>
    public class ServerService : BaseService
    {
        public static readonly SettingsKey ServerUrlOverride = "server.url.override";
        public static readonly SettingsKey DynamicServers = "server.dynamic.list";

        public ImmutableArray<Server> GetAll()
        {
            var static_servers = global::Platform.ApplicationDetails?.GetStaticServers() ?? ImmutableArray<Server>.Empty;
            var servers = _hasDynamicServers()
                ? static_servers.Concat(_dynamicServers().Where(d => static_servers.All(s => s.ServerId != d.ServerId)))
                : static_servers;
            var url_override = (string)_wrapper.Settings().Get(ServerUrlOverride);
            if (!string.IsNullOrEmpty(url_override))
                servers = servers.Select(s => s.WithUrl(url_override));
            return servers.ToImmutableArray();
        }

        public Server GetById(ServerIdentifier server_id)
        {
            return GetAll().FirstOrDefault(s => s.ServerId == server_id);
        }

        /// <summary>
        /// The server to ping and to attach unbound rows to: the first one the user is logged in
        /// on that is not the account server, else the first that is not, else any.
        /// </summary>
        public Server GetDefaultServerForPing()
        {
            var servers = GetAll();
            return servers.FirstOrDefault(s => s.ProjectName != "account" && s.IsAuthenticated(_wrapper))
                ?? servers.FirstOrDefault(s => s.ProjectName != "account")
                ?? servers.FirstOrDefault();
        }

        /// <summary>
        /// Asks the account server(s) for the server list ("server-list") and keeps it for
        /// <see cref="GetAll"/>. False when no account server answered.
        /// </summary>
        public bool TryRetrieveDynamicServerList()
        {
            if (!_hasDynamicServers())
                return false;
            foreach (var account in GetAll().Where(s => s.ProjectName == "account"))
            {
                try
                {
                    var url = account.GetServerApiUrl("app/api/server-list") + "/app/api/server-list";
                    JObject json;
                    using (var response = HttpRequest.Create(_wrapper, url).Post())
                        json = JObject.Parse(response.ReadAsString());
                    if ((string)json["result"] != "success" || !(json["servers"] is JArray servers))
                        continue;
                    _wrapper.Settings().Set(DynamicServers, servers.ToString(Newtonsoft.Json.Formatting.None));
                    return true;
                }
                catch (Exception ex)
                {
                    Log.Warning($"Server list from {account.DisplayName} failed: {ex.Message}");
                }
            }
            return false;
        }

        /// <summary>
        /// Logs the device user in on each dynamic server (those the account server listed, not
        /// the app's own) where the user is not authenticated yet, with the "auth" action; the
        /// user each server answers with joins the device user (and the current user, the same person).
        /// </summary>
        public void TryAuthenticationOnDynamicServers()
        {
            var user = _wrapper.AuthenticationDetails.DeviceUser;
            var password = _wrapper.AuthenticationDetails.DevicePassword;
            if (!_hasDynamicServers() || user == null || user.is_empty || string.IsNullOrEmpty(password))
                return;
            var static_ids = (global::Platform.ApplicationDetails?.GetStaticServers() ?? ImmutableArray<Server>.Empty).Select(s => s.ServerId).ToHashSet();
            var server_users = new List<IServerSpecificUser>();
            foreach (var server in GetAll().Where(s => !static_ids.Contains(s.ServerId) && !s.IsAuthenticated(_wrapper)))
            {
                try
                {
                    var url = server.GetServerApiUrl("app/api/auth") + "/app/api/auth";
                    var request = HttpRequest.Create(_wrapper, url);
                    request.AddParam("verify_username", user.user_guid);
                    request.AddParam("verify_password", password);
                    ALVITIA.Framework.OnlineAuthResponseOfServer answer;
                    using (var response = request.Post())
                        answer = new ALVITIA.Framework.OnlineAuthResponseOfServer(_wrapper, server, response.ReadAsString().FromJson<ALVITIA.Framework.OnlineAuthResponseOfServerJson>());
                    server.SetAuthenticated(_wrapper, answer.user_guid ?? user.user_guid, answer.user_exists && answer.is_password_correct);
                    if (answer.standard_user != null)
                        server_users.AddRange(answer.standard_user.ServerSpecificUsers.Where(u => !user.TryGetServerSpecificUser(u.server_id, out _)));
                }
                catch (Exception ex)
                {
                    Log.Warning($"Authentication on {server.DisplayName} failed: {ex.Message}");
                }
            }
            if (server_users.Count == 0)
                return;
            var joined = new User(_wrapper, user.ServerSpecificUsers.Concat(server_users), user.user_company_default, user.user_role_default);
            if (_wrapper.AuthenticationDetails.CurrentUser.user_guid == joined.user_guid)
                _wrapper.AuthenticationDetails.CurrentUser = joined;
            _wrapper.AuthenticationDetails.DeviceUser = joined;
        }

        private readonly System.Collections.Concurrent.ConcurrentDictionary<(ServerIdentifier, string), bool> _authenticated =
            new System.Collections.Concurrent.ConcurrentDictionary<(ServerIdentifier, string), bool>();

        /// <summary>
        /// Keeps the result of an online login of the user on the server.
        /// </summary>
        public void SetAuthenticated(ServerIdentifier server_id, string user_guid, bool is_authenticated)
        {
            _authenticated[(server_id, user_guid ?? string.Empty)] = is_authenticated;
        }

        /// <summary>
        /// The result of the user's last online login on the server; null when there was none.
        /// </summary>
        public bool? GetAuthenticated(ServerIdentifier server_id, string user_guid)
        {
            return _authenticated.TryGetValue((server_id, user_guid ?? string.Empty), out var is_authenticated) ? is_authenticated : null;
        }

        private static bool _hasDynamicServers() => global::Platform.ApplicationDetails?.HasDynamicServers ?? false;

        private IEnumerable<Server> _dynamicServers()
        {
            var json = (string)_wrapper.Settings().Get(DynamicServers);
            if (string.IsNullOrEmpty(json))
                yield break;
            JArray servers;
            try
            {
                servers = JArray.Parse(json);
            }
            catch (Exception ex)
            {
                Log.Warning($"Stored server list unreadable: {ex.Message}");
                yield break;
            }
            foreach (var server in servers.OfType<JObject>())
            {
                var url = (string)server["url"];
                var api_url = (string)server["api_url"];
                yield return new Server(
                    (ServerIdentifier)(byte)(long)server["server_id"],
                    (ServerIdentifier)(byte)((long?)server["parent_server_id"] ?? 0),
                    (TenantIdentifier)((long?)server["tenant_id"] ?? 0),
                    (string)server["tenant_name"], (string)server["subtenant_name"], (string)server["project_name"],
                    _ => url, _ => api_url,
                    (bool?)server["is_visible"] ?? true, (bool?)server["is_sync_enabled"] ?? true, (bool?)server["is_read_only"] ?? false,
                    false, false, ImmutableArray<string>.Empty);
            }
        }
    }
}
