using System.Collections.Immutable;
using System.Linq;
using ALVITIA.Standard;

namespace ALVITIA.Framework
{
    /// <summary>
    /// The answer of one server to the online authentication, with the user object turned into a
    /// standard user of that server.
    /// </summary>
    public sealed class OnlineAuthResponseOfServer : IReadOnlyOnlineAuthResponseOfServer
    {
        public Server server { get; }
        public string user_guid { get; }
        public bool user_exists { get; }
        public bool is_password_correct { get; }
        public PhpUser user_object { get; }
        public IUser standard_user { get; }
        public ImmutableArray<TenantIdentifier> tenant_ids { get; }
        public ImmutableDictionary<TenantIdentifier, ImmutableArray<string>> tenant_ids2user_roles { get; }

        public OnlineAuthResponseOfServer(Wrapper wrapper, Server server, OnlineAuthResponseOfServerJson json)
        {
            this.server = server;
            user_guid = json.user_guid ?? json.user_object?.user_guid;
            user_exists = json.user_exists;
            is_password_correct = json.is_password_correct;
            user_object = json.user_object;
            standard_user = json.user_object?.ToStandardUser(wrapper, server.ServerId);
            tenant_ids = (json.tenant_ids ?? new System.Collections.Generic.List<long>()).Select(id => (TenantIdentifier)id).ToImmutableArray();
            tenant_ids2user_roles = (json.tenant_ids2user_roles ?? new System.Collections.Generic.Dictionary<long, System.Collections.Generic.List<string>>())
                .ToImmutableDictionary(kv => (TenantIdentifier)kv.Key, kv => kv.Value.ToImmutableArray());
        }
    }
}
