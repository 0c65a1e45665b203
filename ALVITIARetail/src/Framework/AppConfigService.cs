using System.Collections.Generic;
using System.IO;
using System.Linq;
using ALVITIA.Forms;
using ALVITIA.Standard;
using Newtonsoft.Json;

namespace ALVITIA.Framework
{
    /// <summary>
    /// Settings that the servers hand out (action "download-config": a JSON object of setting keys
    /// and values). Download keeps each server's answer in a file; WriteData puts the values of
    /// all files into the settings, servers in id order, so a later server wins on a shared key.
    /// </summary>
    public sealed class AppConfigService : BaseService
    {
        private static readonly object _lock = new object();

        private string _getDirectory()
        {
            return Path.Combine(_wrapper.Get<IStoragePathService>().GetInternalAppDirectory(), "app-config");
        }

        private string _getPath(Server server)
        {
            return Path.Combine(_getDirectory(), $"server-{(int)server.ServerId}.json");
        }

        public void Download(IWindowContext window_context, SyncLogger logger, Server server)
        {
            logger.PushMessage("#download config".Translate());
            var request = ZendHelper.BuildRequest(_wrapper, server, "app", "api", "download-config");
            string body;
            using (var response = request.Post())
            {
                body = response.ReadAsString();
            }

            // Only a valid object replaces the stored config of that server.
            // Values are kept as the server wrote them: no dates parsed, numbers in invariant form.
            var values = (JsonConvert.DeserializeObject<Dictionary<string, object>>(body ?? string.Empty, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None }))
                ?.ToDictionary(kv => kv.Key, kv => System.Convert.ToString(kv.Value, System.Globalization.CultureInfo.InvariantCulture));
            if (values == null)
            {
                Log.Warning($"Config of server {server.DisplayName}: empty answer");
                return;
            }

            lock (_lock)
            {
                Directory.CreateDirectory(_getDirectory());
                File.WriteAllText(_getPath(server), JsonConvert.SerializeObject(values));
            }
            logger.Finish();

            WriteData();
        }

        public void WriteData()
        {
            lock (_lock)
            {
                var directory = _getDirectory();
                if (!Directory.Exists(directory))
                {
                    return;
                }

                foreach (var path in Directory.GetFiles(directory, "server-*.json").OrderBy(p => Path.GetFileNameWithoutExtension(p).Substring("server-".Length).ToLong()))
                {
                    try
                    {
                        var values = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path));
                        foreach (var (key, value) in values ?? new Dictionary<string, string>())
                        {
                            _wrapper.Settings().Set(key, value);
                        }
                    }
                    catch (JsonException ex)
                    {
                        Log.Error($"Invalid config file {path}: {ex.Message}");
                    }
                }
            }
        }
    }
}
