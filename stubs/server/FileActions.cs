// Stand-in for the app's server, written from the app's callers: files and shop assets (queued
// uploads in chunks, SyncService_DownloadFileByGuid's zip download, BuildConfig's view-file URLs),
// resources (SyncService_DownloadResource), the prepared database (SyncStep_DownloadPreparedDatabase)
// and logs.
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace ServerStandIn;

public static class FileActions
{
    private const string _prepared_database = "prepared-database.sqlite.lz";

    /// <summary>
    /// upload-file / upload-shop-asset: one chunk (data, offset, is_last_chunk) of the queued file
    /// file_name ("&lt;local row id&gt;.jpg"); the last chunk joins them and the file takes its row's
    /// guid (or guid, if sent).
    /// </summary>
    public static Task Upload(Call call, string kind)
    {
        if (call.User == null)
            return call.NotAuthenticated();
        var file_name = Path.GetFileName(call["file_name"] ?? string.Empty);
        var data = call.Bytes("data");
        if (file_name.Length == 0 || data == null)
            return call.Error("file_name and data are needed");

        call.Store.PutChunk(kind, call.ServerId, file_name, call.Long("offset"), data);
        if (call.Long("is_last_chunk") != 1)
            return call.Json(new JsonObject { ["result"] = "success", ["complete"] = 0 });

        var content = call.Store.JoinChunks(kind, call.ServerId, file_name);
        if (content == null)
            return call.Error("a chunk before the last one is missing", 409);

        long.TryParse(Path.GetFileNameWithoutExtension(file_name), out var local_id);
        var guid = call["guid"] ?? call.Store.ByLocalId(kind, call.ServerId, local_id)?.Guid;
        call.Store.PutFile(kind, call.ServerId, file_name, local_id, guid, content);
        return call.Json(new JsonObject { ["result"] = "success", ["complete"] = 1, ["guid"] = guid });
    }

    /// <summary>
    /// download-files / download-shop-assets: a zip with one entry per requested guid the store
    /// has (entry name = guid); an empty body when it has none. Files are sent whole: the stand-in
    /// makes no thumbnails.
    /// </summary>
    public static async Task Download(Call call, string kind)
    {
        if (call.User == null)
        {
            await call.NotAuthenticated();
            return;
        }

        var found = (call[kind + "_guids"] ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries)
            .Select(guid => (guid, content: call.Store.FileByGuid(kind, guid)))
            .Where(f => f.content != null).ToList();
        if (found.Count == 0)
        {
            await call.Bytes(Array.Empty<byte>(), "application/zip");
            return;
        }

        using var memory = new MemoryStream();
        using (var zip = new ZipArchive(memory, ZipArchiveMode.Create, leaveOpen: true))
        {
            foreach (var (guid, content) in found)
            {
                using var entry = zip.CreateEntry(guid, CompressionLevel.Fastest).Open();
                entry.Write(content);
            }
        }
        await call.Bytes(memory.ToArray(), "application/zip");
    }

    /// <summary>view-file / view-shop-asset: /file_guid/&lt;guid&gt;/... (shop_asset_guid) gives the file itself.</summary>
    public static Task View(Call call, string kind)
    {
        var content = call.Store.FileByGuid(kind, call[kind + "_guid"] ?? string.Empty);
        return content == null ? call.Error("no such " + kind, 404) : call.Bytes(content, "application/octet-stream");
    }

    /// <summary>upload-logs: the logs parameter (or multipart part), kept with who sent it.</summary>
    public static Task UploadLogs(Call call)
    {
        var logs = call["logs"] ?? (call.Bytes("logs") is byte[] bytes ? System.Text.Encoding.UTF8.GetString(bytes) : null);
        if (string.IsNullOrEmpty(logs))
            return call.Error("logs are empty");
        call.Store.AddLog(call.ServerId, call.User?.Guid ?? call["user_guid"], logs);
        return call.Json(new JsonObject { ["result"] = "success" });
    }

    #region resources

    private static IEnumerable<(JsonObject json, string path)> _resources(Store store)
    {
        var folder = Path.Combine(store.Folder, "resources");
        if (!Directory.Exists(folder))
            yield break;
        foreach (var path in Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories).Order())
        {
            var relative = Path.GetRelativePath(folder, path).Replace('\\', '/');
            var content = File.ReadAllBytes(path);
            yield return (new JsonObject
            {
                ["relative_path"] = relative,
                ["module"] = relative.Contains('/') ? relative.Substring(0, relative.IndexOf('/')) : string.Empty,
                ["sha1"] = Convert.ToHexString(SHA1.HashData(content)),
                ["count_bytes"] = content.Length,
                ["module_prio"] = 0,
            }, path);
        }
    }

    /// <summary>
    /// check-resources: resources_existing is the app's list (relative_path, sha1); the reply lists
    /// all of the store's resources and those the app lacks or holds in another version.
    /// </summary>
    public static Task CheckResources(Call call)
    {
        var existing = (JsonNode.Parse(string.IsNullOrEmpty(call["resources_existing"]) ? "[]" : call["resources_existing"]) as JsonArray ?? new JsonArray())
            .OfType<JsonObject>().Select(e => (e["relative_path"]?.ToString() + "\n" + e["sha1"]?.ToString()).ToUpperInvariant()).ToHashSet();
        var available = _resources(call.Store).Select(r => r.json).ToList();
        var needed = available.Where(r => !existing.Contains((r["relative_path"] + "\n" + r["sha1"]).ToUpperInvariant()));

        return call.Json(new JsonObject
        {
            ["resources_available"] = new JsonArray(available.Select(r => r.DeepClone()).ToArray()),
            ["resources_needed"] = new JsonArray(needed.ToArray()),
        });
    }

    /// <summary>get-resource: the resource with that sha1, as base64 text.</summary>
    public static Task GetResource(Call call)
    {
        var resource = _resources(call.Store).FirstOrDefault(r => string.Equals(r.json["sha1"].ToString(), call["sha1"], StringComparison.OrdinalIgnoreCase));
        if (resource.path == null)
            return call.Error("no resource with sha1 " + call["sha1"], 404);
        var base64 = Convert.ToBase64String(File.ReadAllBytes(resource.path));
        return call.Bytes(System.Text.Encoding.ASCII.GetBytes(base64), "text/plain");
    }

    #endregion

    #region prepared database

    /// <summary>
    /// download-prepared-database: where the store's lzip'd prepared database is to be fetched,
    /// or result "none" when the store holds none (the app then syncs in full).
    /// </summary>
    public static Task PreparedDatabase(Call call)
    {
        var path = Path.Combine(call.Store.Folder, _prepared_database);
        if (!File.Exists(path))
            return call.Json(new JsonObject { ["result"] = "none", ["reason"] = "the store holds no " + _prepared_database });

        return call.Json(new JsonObject
        {
            ["result"] = "success",
            ["url"] = call.BaseUrl + "app/api/prepared-database-file",
            ["total_size"] = new FileInfo(path).Length,
        });
    }

    public static async Task PreparedDatabaseFile(Call call)
    {
        var path = Path.Combine(call.Store.Folder, _prepared_database);
        if (!File.Exists(path))
        {
            await call.Error("the store holds no " + _prepared_database, 404);
            return;
        }
        call.Http.Response.ContentType = "application/octet-stream";
        await call.Http.Response.SendFileAsync(path);
    }

    #endregion
}
