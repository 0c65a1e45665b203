/*
 * A Json.NET model for one app configuration entry. String properties read back as empty instead
 * of null, and most of them are left out of the JSON when empty. Priority is parsed through a
 * custom unsigned converter, and it also drives a derived SettingsPriority. Equality and hashing
 * use the raw backing fields, so a null field and an empty one count as different even though
 * their properties read the same.
 */
using Newtonsoft.Json;

namespace ALVITIA.Models
{
#pragma warning disable IDE1006 // Naming Styles
    /// <summary>
    /// With OptIn, only members marked JsonProperty are read or written, so the public backing
    /// fields below never appear in the JSON themselves.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public sealed class AppConfigJsonModel : System.IEquatable<AppConfigJsonModel>
    {
        /// <summary>
        /// The getter turns null into empty so callers can use Length without a null check. The
        /// setter stores the value as given, null included.
        /// </summary>
        [JsonProperty("app_config_app_name")] public string app_config_app_name { get => _app_config_app_name ?? string.Empty; set => _app_config_app_name = value; }
        [JsonProperty("app_config_key")] public string app_config_key { get => _app_config_key ?? string.Empty; set => _app_config_key = value; }
        [JsonProperty("app_config_language")] public string app_config_language { get => _app_config_language ?? string.Empty; set => _app_config_language = value; }
        [JsonProperty("app_config_manufacturer")] public string app_config_manufacturer { get => _app_config_manufacturer ?? string.Empty; set => _app_config_manufacturer = value; }
        /// <summary>
        /// This property has no ShouldSerialize method, so priority is always written, even when it
        /// is zero.
        /// </summary>
        [JsonProperty("app_config_priority")][JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnsignedIntConverter))] public uint app_config_priority { get => _app_config_priority; set => _app_config_priority = value; }
        [JsonProperty("app_config_user_company")] public string app_config_user_company { get => _app_config_user_company ?? string.Empty; set => _app_config_user_company = value; }
        [JsonProperty("app_config_user_guid")] public string app_config_user_guid { get => _app_config_user_guid ?? string.Empty; set => _app_config_user_guid = value; }
        [JsonProperty("app_config_user_role")] public string app_config_user_role { get => _app_config_user_role ?? string.Empty; set => _app_config_user_role = value; }
        /// <summary>
        /// This property has no ShouldSerialize method either, so the value is written even when it
        /// is empty.
        /// </summary>
        [JsonProperty("app_config_value")] public string app_config_value { get => _app_config_value ?? string.Empty; set => _app_config_value = value; }

        /// <summary>
        /// Computed, not stored: priority 0 gives Configuration, and any value of 1 or more gives
        /// User, so a priority of 3 maps to User.
        /// </summary>
        [JsonProperty("SettingsPriority")] public Standard.SettingsPriority SettingsPriority => (_app_config_priority >= 1u) ? Standard.SettingsPriority.User : Standard.SettingsPriority.Configuration;

        /// <summary>
        /// Json.NET calls ShouldSerialize plus the property name to decide whether to write that
        /// property. Each of these skips an empty or null value, because the getter maps null to
        /// empty.
        /// </summary>
        public bool ShouldSerializeapp_config_app_name() => app_config_app_name.Length > 0;
        public bool ShouldSerializeapp_config_key() => app_config_key.Length > 0;
        public bool ShouldSerializeapp_config_language() => app_config_language.Length > 0;
        public bool ShouldSerializeapp_config_manufacturer() => app_config_manufacturer.Length > 0;
        public bool ShouldSerializeapp_config_user_company() => app_config_user_company.Length > 0;
        public bool ShouldSerializeapp_config_user_guid() => app_config_user_guid.Length > 0;
        public bool ShouldSerializeapp_config_user_role() => app_config_user_role.Length > 0;

        public bool Equals(AppConfigJsonModel other)
        {
            if (other == null)
                return false;

            // Strings are compared ordinally on the raw fields, so null and empty are unequal
            // here. SettingsPriority is left out because it follows from priority.
            return
                _app_config_app_name == other._app_config_app_name &&
                _app_config_key == other._app_config_key &&
                _app_config_language == other._app_config_language &&
                _app_config_manufacturer == other._app_config_manufacturer &&
                _app_config_priority == other._app_config_priority &&
                _app_config_user_company == other._app_config_user_company &&
                _app_config_user_guid == other._app_config_user_guid &&
                _app_config_user_role == other._app_config_user_role &&
                _app_config_value == other._app_config_value;
        }

        /// <summary>
        /// A null argument, or an object of any other type, becomes null after the cast and so
        /// yields false.
        /// </summary>
        public override bool Equals(object obj) => Equals(obj as AppConfigJsonModel);

        public override int GetHashCode()
        {
            // Hashes the same nine fields that Equals compares, so equal instances get equal
            // hashes. System.HashCode is seeded per process, so the result should not be stored.
            var hashCode = new System.HashCode();
            hashCode.Add(_app_config_app_name);
            hashCode.Add(_app_config_key);
            hashCode.Add(_app_config_language);
            hashCode.Add(_app_config_manufacturer);
            hashCode.Add(_app_config_priority);
            hashCode.Add(_app_config_user_company);
            hashCode.Add(_app_config_user_guid);
            hashCode.Add(_app_config_user_role);
            hashCode.Add(_app_config_value);
            return hashCode.ToHashCode();
        }

        #region Private fields - placed here to keep layout tidier

        public string _app_config_app_name;
        public string _app_config_key;
        public string _app_config_language;
        public string _app_config_manufacturer;
        public uint _app_config_priority;
        public string _app_config_user_company;
        public string _app_config_user_guid;
        public string _app_config_user_role;
        public string _app_config_value;
        #endregion
    }
#pragma warning restore IDE1006 // Naming Styles
}
