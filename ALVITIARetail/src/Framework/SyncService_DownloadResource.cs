/*
 * Brings a server's resource files up to date on this device. It sends the local files and their
 * hashes to the server's check endpoint and reads back which resources are needed. It then
 * downloads each needed content once and places it under every path that asks for it. _run drives
 * the flow: _check builds the local list through _getExistingResources, the needed entries are
 * grouped by hash and size, and each group goes to _download. Every stored file gets a
 * neighbouring ".sha1" text file holding its hash, and only files with that sidecar are reported
 * to the server on the next check. Cancellation is polled between steps, and a download that
 * returns false ends the run with a Skipped result.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using ALVITIA.Expressions;
using ALVITIA.Forms;
using ALVITIA.Network.Http;
using ALVITIA.Standard;
using Newtonsoft.Json;

namespace ALVITIA.Framework
{
    public sealed class SyncService_DownloadResource : AbstractSyncService
    {
        /// <summary>
        /// Shape of the check endpoint's reply; only resources_needed is read by _run, and a key
        /// missing from the JSON leaves its list empty.
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        public sealed class ResourceCheckResponseJson
        {
            [JsonProperty("resources_available")]
            public List<ResourceJson> resources_available { get; set; } = new List<ResourceJson>();
            [JsonProperty("resources_needed")]
            public List<ResourceJson> resources_needed { get; set; } = new List<ResourceJson>();
        }

        /// <summary>
        /// One resource entry, used both for local files sent with the check request and for needed
        /// files in the reply; local entries fill only relative_path, full_path and sha1.
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        public sealed class ResourceJson
        {
            [JsonProperty("full_path")]
            public string full_path { get; set; }
            [JsonProperty("relative_path")]
            public string relative_path { get; set; }
            [JsonProperty("module")]
            public string module { get; set; }
            [JsonProperty("sha1")]
            public string sha1 { get; set; }
            /// <summary>
            /// Used as the divisor of the per-file progress fraction in _download.
            /// </summary>
            [JsonProperty("count_bytes")]
            public int count_bytes { get; set; }
            [JsonProperty("module_prio")]
            public int module_prio { get; set; }
        }

        /// <summary>
        /// Receives the progress messages and fractional progress values pushed during downloads.
        /// </summary>
        private readonly SyncLogger _logger;

        public int TotalTimeoutMilliseconds { get; set; } = 30000;

        public int ConnectTimeoutMilliseconds { get; set; } = 5000;

        public SyncService_DownloadResource(IWindowContext window_context, Server server,
            SyncProcessCancellation cancellation, SyncLogger logger)
            : base(window_context, server, cancellation)
        {
            _logger = logger;
        }

        /// <summary>
        /// All work runs synchronously inside _run, so the returned task is already complete when
        /// this method returns.
        /// </summary>
        protected override async Task<SyncServiceResult> InternalSynchronizeAsync(BaseSyncDiagnostics diag)
        {
            return _run(diag);
        }

        /// <summary>
        /// Returns null when offline, on any exception, or when the reply cannot be parsed; _run
        /// turns null into an empty list, so nothing is downloaded.
        /// </summary>
        private ResourceCheckResponseJson _check(BaseSyncDiagnostics diag)
        {
            try
            {
                if (!_wrapper.Get<PingService>().IsOnlineProbably())
                {
                    Log.Warning("cannot check resources without internet connection.");
                    return null;
                }
                var existing = _getExistingResources(diag);
                diag.AddChild(out SyncTaskDiagnostics sub);
                sub.Title = "Compare local resources with server";
                using (sub.TrackNetTime())
                {
                    var req = ZendHelper.BuildRequest(_wrapper, _server, "app", "api", "check-resources");
                    req.TotalTimeoutMilliseconds = 5000;
                    // The local list goes as JSON; an empty resource folder sends an empty list,
                    // so the server can report everything as needed.
                    req.AddParam("resources_existing", existing?.ToJson());
                    Log.Debug($"check resources on server {_server.DisplayName}: {req}");
                    using (var response = req.Post())
                    {
                        var res_raw = response.ReadAsString();
                        try
                        {
                            // A null body becomes an empty string before parsing; a parse failure
                            // is logged together with the raw body and falls through to the null
                            // return below.
                            return (res_raw ?? string.Empty).FromJson<ResourceCheckResponseJson>();
                        }
                        catch (Exception e)
                        {
                            Log.Fatal(
                                $"check resources result: {e} \n \n{res_raw}");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }

            return null;
        }

        /// <summary>
        /// Lists local resources recursively under the server's internal resource directory. The
        /// directory is created first, so a first run enumerates an empty folder instead of
        /// throwing. The sidecar text is taken as the hash without recomputing it from the file.
        /// </summary>
        private List<ResourceJson> _getExistingResources(BaseSyncDiagnostics diag)
        {
            diag.AddChild(out SyncTaskDiagnostics sub);
            sub.Title = "Check local resources";
            using (sub.TrackNetTime())
            {
                var list = new List<ResourceJson>();
                var path_resources = ExternalResource.GetDirectoryInternalResources(_wrapper, _server);
                Directory.CreateDirectory(path_resources);
                foreach (var path_file in Directory.EnumerateFiles(path_resources, "*.*", SearchOption.AllDirectories))
                {
                    try
                    {
                        // Sidecars are not resources themselves.
                        if (path_file.EndsWith(".sha1"))
                            continue;
                        var path_hash = path_file + ".sha1";
                        // A file without a sidecar is left out of the list.
                        if (!File.Exists(path_hash))
                            continue;
                        var hash = File.ReadAllText(path_hash);
                        // The root prefix is stripped, outer slashes are trimmed and backslashes
                        // become slashes. For example, root "C:\res" and file "C:\res\img\a.png"
                        // give "img/a.png".
                        string relative_path = path_file.ReplaceStart(path_resources, "").Trim('/', '\\')
                            .Replace("\\", "/");
                        var resource = new ResourceJson()
                        {
                            relative_path = relative_path,
                            full_path = path_file,
                            sha1 = hash
                        };
                        list.Add(resource);
                    }
                    catch (Exception e)
                    {
                        // A failure on one file is logged and the walk continues with the next
                        // file.
                        Log.Warning($"{e}");
                    }
                }

                return list;
            }
        }

        /// <summary>
        /// Fetches one content by hash and writes it to the first relative path. It verifies the
        /// data and then copies it to the other paths. Returns false when offline, on a hash
        /// mismatch or on any exception. resources_index and resources_count only feed the progress
        /// value.
        /// </summary>
        private bool _download(string sha1, int count_bytes, string[] relative_paths, int resources_index,
            int resources_count)
        {
            try
            {
                if (!_wrapper.Get<PingService>().IsOnlineProbably())
                {
                    Log.Warning("cannot download resource file without internet connection.");
                    return false;
                }
                
                var base_path = relative_paths.First();
                
                //wir laden erst die erste datei und kopieren sie dann bei bedarf in die anderen pfade

                var first_path = _combineWithin(ExternalResource.GetDirectoryInternalResources(_wrapper, _server), base_path);
                Directory.CreateDirectory(Path.GetDirectoryName(first_path));
                // The response is first stored as base64 text in a side file and decoded and
                // checked before first_path is written. A corrupted download is deleted instead of
                // replacing the resource.
                var first_path_temp = first_path + ".base64";
                Log.Information("download missing resource " + sha1 + " to first path: " + first_path_temp);
                HttpDownloadHelper.DownloadWithProgress(_wrapper, 3,
                    () =>
                    {
                        var request = ZendHelper.BuildRequest(_wrapper, _server, "app", "api", "get-resource");
                        request.TotalTimeoutMilliseconds = 60000;
                        request.AddParam("sha1", sha1);
                        return request;
                    }, request =>
                    {
                    }, first_path_temp, i =>
                    {
                        // Fractional progress: with resources_index 2, a reported value of 500 and
                        // count_bytes 1000, this pushes 2.5 of resources_count.
                        _logger.PushProgress(resources_index + (double) i / count_bytes, resources_count);
                    });
                using (SHA1 sha = SHA1.Create())
                {
                    var response_data = Convert.FromBase64String(_wrapper.Get<IStorageFileService>().ReadAllText(first_path_temp));
                    // The hash is compared without regard to case; the uppercase form is what the
                    // sidecars receive.
                    var computedHash = sha.ComputeHash(response_data).ToHexString().ToUpper();
                    if (!string.Equals(computedHash, sha1, StringComparison.OrdinalIgnoreCase))
                    {
                        Log.Warning("downloaded resource hash " + computedHash + " does not match expected " + sha1);
                        _wrapper.Get<IStorageFileService>().TryDelete(first_path_temp);
                        return false;
                    }
                    _wrapper.Get<IStorageFileService>().WriteAllBytes(first_path, response_data);
                    // Writing the sidecar is what makes _getExistingResources report this file on
                    // the next check.
                    _wrapper.Get<IStorageFileService>().WriteAllText(first_path + ".sha1", computedHash);
                    _wrapper.Get<IStorageFileService>().TryDelete(first_path_temp);
                    // Every path goes to the internal directory; paths containing ".expression"
                    // are kept out of the external directory.
                    var directories = new List<string> {ExternalResource.GetDirectoryInternalResources(_wrapper, _server)};
                    if(!base_path.Contains(".expression"))
                        directories.Add(ExternalResource.GetDirectoryExternalResources(_wrapper));
                    foreach (var directory in directories)
                    {
                        foreach (var relative_path in relative_paths)
                        {
                            var path = _combineWithin(directory, relative_path);
                            Directory.CreateDirectory(Path.GetDirectoryName(path));
                            // Only the internal copy at the first path already holds the data. In
                            // the external directory every path, the first included, gets a copy
                            // plus its own sidecar.
                            if (first_path != path)
                            {
                                Log.Information("copy missing resource " + sha1 + " from first path: " + first_path + " to: " + path);
                                _wrapper.Get<IStorageFileService>().TryCopy(first_path, path);
                                _wrapper.Get<IStorageFileService>().WriteAllText(path + ".sha1", computedHash);
                            }
                        }
                    }

                    // The version goes up once per downloaded expression group, however many paths
                    // that group had.
                    if (base_path.Contains(".expression"))
                    {
                        //wir setzen unsere datein erst zurück wenn wir alle erfolgreich kopiert haben
                        ExpressionHelper.ScriptAssetVersion++;
                    }

                    return true;
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
                return false;
            }
        }

        /// <summary>
        /// Combines a directory and a relative path and throws when the full resolved path falls
        /// outside the directory. For example, "/res" with "../etc/x" resolves to "/etc/x" and
        /// throws. The added trailing separator stops "/res2/x" from passing as inside "/res". The
        /// ordinal comparison means case differences count.
        /// </summary>
        private static string _combineWithin(string directory, string relative_path)
        {
            var combined = Path.Combine(directory, relative_path);
            var base_full = Path.GetFullPath(directory);
            var prefix = base_full.EndsWith(Path.DirectorySeparatorChar.ToString())
                ? base_full
                : base_full + Path.DirectorySeparatorChar;
            if (!Path.GetFullPath(combined).StartsWith(prefix, StringComparison.Ordinal))
                throw new InvalidOperationException("resource path is outside of the resource directory: " + relative_path);
            return combined;
        }

        private SyncServiceResult _run(BaseSyncDiagnostics diag)
        {
            Log.Information($"download missing resource: {_server}");
            if (_cancellation.IsCancelled())
                return new SyncServiceResult(SyncDetailedStatus.Skipped, NetworkStatus.Undefined);
            var check = _check(diag);
            if (_cancellation.IsCancelled())
                return new SyncServiceResult(SyncDetailedStatus.Skipped, NetworkStatus.Undefined);
            // A null check result or a null list gives an empty array, so the loop does nothing
            // and the run reports Success.
            var resources = (check?.resources_needed)?.ToImmutableArray() ?? ImmutableArray<ResourceJson>.Empty;
            int resources_count = resources.Length;
            int resources_index = 0;
            // Entries sharing hash and size are downloaded once. For example, three entries where
            // two share a hash give two downloads, with the index at 0 and then 2.
            foreach (var grp in resources.GroupBy(o => (o.sha1, o.count_bytes)))
            {
                if (_cancellation.IsCancelled())
                    return new SyncServiceResult(SyncDetailedStatus.Skipped, NetworkStatus.Undefined);
                var (sha1, count_bytes) = grp.Key;
                try
                {
                    Log.Information(
                        $"download missing resource: sha1 = {sha1}, relative_paths: {string.Join(",", grp.Select(r => r.relative_path))}");
                    _logger.PushMessage("#download resources: ".Translate());
                    // Progress is counted in entries, not groups, so the total is the full entry
                    // count.
                    _logger.PushProgress(resources_index, resources.Length);
                    diag.AddChild(out SyncDownloadFileDiagnostics sub);
                    sub.Title = $"download resource #{resources_index + 1} of {resources_count}";
                    sub.Path = string.Join(",", grp.Select(r => r.relative_path));
                    using (sub.TrackNetTime())
                    {
                        // A false result stops the whole run as Skipped, and the remaining groups
                        // are not attempted in this run.
                        if (!_download(sha1, count_bytes, grp.Select(r => r.relative_path).ToArray(), resources_index,
                            resources.Length))
                        {
                            Log.Warning(
                                $"download of resource was not successful: sha1 = {sha1}, relative_paths: {string.Join(",", grp.Select(r => r.relative_path))}");
                            return new SyncServiceResult(SyncDetailedStatus.Skipped, NetworkStatus.Undefined);
                        }
                        else
                        {
                            Log.Information(
                                $"download of resource was successful: sha1 = {sha1}, relative_paths: {string.Join(",", grp.Select(r => r.relative_path))}");
                        }
                    }
                }
                catch (Exception e)
                {
                    // An exception thrown here is only logged, and the loop goes on with the next
                    // group.
                    Log.Warning($"download of resource was not successful: {e}");
                }

                // The index advances by the group's size, matching the entry-based progress total.
                resources_index += grp.Count();

            }
            return new SyncServiceResult(SyncDetailedStatus.Success, NetworkStatus.Undefined);
        }
    }
}
