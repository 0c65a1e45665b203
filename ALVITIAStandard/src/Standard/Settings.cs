using System.IO;
using ALVITIA.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ALVITIA.Standard
{
    /// <summary>
    /// The settings of a wrapper (<c>wrapper.Settings()</c>). Values are kept in memory and, unless
    /// their storage is <see cref="SettingsStorage.UNKNOWN"/>, in "settings.json" in the internal
    /// app directory, loaded on first use (and again once the storage folder is set). A setting differentiated by user or device is kept once
    /// per user or device.
    /// </summary>
    public class Settings : BaseService
    {
        /// <summary>
        /// Logs every change of a setting.
        /// </summary>
        public static bool DEBUG { get; set; }

        private sealed class Entry
        {
            public SettingsValue Value;
            public SettingsStorageParameters Parameters;
        }

        private readonly object _lock = new object();
        private Dictionary<string, Entry> _entries;
        private string _loaded_path;

        public SettingsValue this[SettingsKey key]
        {
            get => Get(key);
            set => Set(key, value);
        }

        public bool Exists(SettingsKey key, SettingsStorageParameters parameters = null)
        {
            lock (_lock)
                return _load().ContainsKey(_name(key, parameters));
        }

        /// <summary>
        /// The value of the setting; a missing one gives a value without <see cref="SettingsValue.HasValue"/>.
        /// </summary>
        public SettingsValue Get(SettingsKey key, SettingsStorageParameters parameters = null)
        {
            lock (_lock)
                return _load().TryGetValue(_name(key, parameters), out var entry) ? entry.Value : default;
        }

        /// <summary>
        /// Sets the value. Without parameters the stored ones stay, but a value held in memory only
        /// (a start's fallback) is now kept in the file; with parameters of a lower priority than
        /// the stored value's, the stored value stays.
        /// </summary>
        public void Set(SettingsKey key, SettingsValue value, SettingsStorageParameters parameters = null)
        {
            lock (_lock)
            {
                var entries = _load();
                var name = _name(key, parameters);
                if (entries.TryGetValue(name, out var entry))
                {
                    if (parameters != null && parameters.Priority < entry.Parameters.Priority)
                        return;
                    if (Equals(entry.Value, value) && parameters == null)
                        return;
                }
                entries[name] = new Entry { Value = value, Parameters = parameters ?? (entry?.Parameters.Storage == SettingsStorage.UNKNOWN ? null : entry?.Parameters) ?? new SettingsStorageParameters() };
                if (DEBUG)
                    Log.Debug($"Setting {name} = {value}");
                _save(entries);
            }
        }

        /// <summary>
        /// Creates the setting with the default when it does not exist.
        /// </summary>
        public void EnsureExists(SettingsKey key, Func<SettingsValue> default_value, SettingsStorageParameters parameters = null)
        {
            GetOrEnsureExists(key, default_value, parameters);
        }

        /// <summary>
        /// The value of the setting, created with the default when it does not exist.
        /// </summary>
        public SettingsValue GetOrEnsureExists(SettingsKey key, Func<SettingsValue> value_fn, SettingsStorageParameters parameters = null)
        {
            lock (_lock)
            {
                var entries = _load();
                var name = _name(key, parameters);
                if (entries.TryGetValue(name, out var entry))
                    return entry.Value;
                var value = value_fn();
                entries[name] = new Entry { Value = value, Parameters = parameters ?? new SettingsStorageParameters() };
                _save(entries);
                return value;
            }
        }

        public void Remove(SettingsKey key, SettingsStorageParameters parameters = null)
        {
            lock (_lock)
            {
                var entries = _load();
                if (entries.Remove(_name(key, parameters)))
                    _save(entries);
            }
        }

        private string _name(SettingsKey key, SettingsStorageParameters parameters)
        {
            var name = key.Name;
            if (parameters?.Differentiated == null)
                return name;
            if (parameters.Differentiated.Contains(DifferentiatedParameters.User))
                name += "@user:" + (_wrapper?.AuthenticationDetails.CurrentUser?.user_guid ?? string.Empty);
            if (parameters.Differentiated.Contains(DifferentiatedParameters.Device))
                name += "@device:" + (global::Platform.HardwareDetails?.MachineName ?? string.Empty);
            return name;
        }

        private string _path()
        {
            // Without a storage service yet (a program sets settings before it registers its
            // services), the settings stay in memory.
            var storage = _wrapper?.Services.Get(typeof(IStoragePathService), canFail: false) as IStoragePathService;
            return storage == null ? null : Path.Combine(storage.GetInternalAppDirectory(), "settings.json");
        }

        private Dictionary<string, Entry> _load()
        {
            // Read anew when the storage folder was set after a first read.
            var path = _path();
            if (_entries != null && path == _loaded_path)
                return _entries;
            _loaded_path = path;
            _entries = new Dictionary<string, Entry>();
            try
            {
                if (path != null && File.Exists(path))
                {
                    // Text that looks like a date stays text.
                    var json = JObject.Load(new JsonTextReader(new StringReader(File.ReadAllText(path))) { DateParseHandling = DateParseHandling.None });
                    foreach (var property in json.Properties())
                    {
                        var stored = (JObject)property.Value;
                        _entries[property.Name] = new Entry
                        {
                            Value = new SettingsValue(((JValue)stored["value"]).Value),
                            Parameters = stored["parameters"]?.ToObject<SettingsStorageParameters>() ?? new SettingsStorageParameters(),
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error($"Settings could not be read: {ex.Message}");
            }
            return _entries;
        }

        private void _save(Dictionary<string, Entry> entries)
        {
            var path = _path();
            if (path == null)
                return;
            var json = new JObject();
            foreach (var pair in entries.Where(e => e.Value.Parameters.Storage != SettingsStorage.UNKNOWN))
            {
                json[pair.Key] = new JObject
                {
                    ["value"] = new JValue(pair.Value.Value.Raw),
                    ["parameters"] = JObject.FromObject(pair.Value.Parameters),
                };
            }
            try
            {
                var temp = path + ".tmp";
                File.WriteAllText(temp, json.ToString(Formatting.Indented));
                File.Move(temp, path, overwrite: true);
            }
            catch (Exception ex)
            {
                Log.Error($"Settings could not be written: {ex.Message}");
            }
        }
    }
}
