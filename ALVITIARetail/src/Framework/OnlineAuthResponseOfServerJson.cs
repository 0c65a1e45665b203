using System.Collections.Generic;
using Newtonsoft.Json;

namespace ALVITIA.Framework
{
    /// <summary>
    /// The JSON answer of one server to the "auth" action.
    /// </summary>
    public sealed class OnlineAuthResponseOfServerJson
    {
        [JsonProperty("user_guid")]
        public string user_guid { get; set; }

        [JsonProperty("user_exists")]
        public bool user_exists { get; set; }

        [JsonProperty("is_password_correct")]
        public bool is_password_correct { get; set; }

        [JsonProperty("user_object")]
        public PhpUser user_object { get; set; }

        [JsonProperty("tenant_ids")]
        public List<long> tenant_ids { get; set; }

        [JsonProperty("tenant_ids2user_roles")]
        public Dictionary<long, List<string>> tenant_ids2user_roles { get; set; }
    }
}
