// Stand-in for the app's server, written from the app's callers: login, rows, online reads and
// writes, and what the app asks about the server (OnlineAuthenticationService, WebSource,
// GridTable speed tests, the queue uploads of TableSaveService rows).
using System.Text.Json.Nodes;

namespace ServerStandIn;

public static class Actions
{
    private static readonly string[] _php_user_columns =
    {
        "user_role", "user_company", "user_name", "user_name_alias", "user_name_alias2", "user_name_alias3",
        "user_pass_hash", "user_pass_hash2", "user_email", "user_phone", "user_cellphone", "user_first", "user_last",
        "user_pseudonym", "user_group", "user_team", "user_addr_street", "user_addr_zip", "user_addr_city",
        "user_pass_is_expired", "user_inactivity_timeout_app",
    };

    #region users

    /// <summary>
    /// auth: verify_username / verify_password against the store's users; the reply is one server's
    /// part of the app's OnlineAuthResponse (the user object only for the right password).
    /// </summary>
    public static Task Auth(Call call)
    {
        var user = call.Store.FindUser(call["verify_username"]);
        var correct = Store.CheckPassword(user, call["verify_password"]);
        var tenant_ids = Json.Ids(user?.Content["tenant_ids"]).Where(id => id != 0).ToList();
        var roles = (user?.Content["user_role"]?.ToString() ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries);

        return call.Json(new JsonObject
        {
            ["user_guid"] = user?.Guid ?? string.Empty,
            ["user_exists"] = user != null,
            ["is_password_correct"] = correct,
            ["user_object"] = correct ? PhpUser(user, call.ServerId) : null,
            ["tenant_ids"] = new JsonArray(tenant_ids.Select(id => (JsonNode)id).ToArray()),
            ["tenant_ids2user_roles"] = new JsonObject(tenant_ids.Select(id => KeyValuePair.Create(id.ToString(), (JsonNode)new JsonArray(roles.Select(r => (JsonNode)r).ToArray())))),
        });
    }

    /// <summary>The user as the app's PhpUser reads it.</summary>
    public static JsonObject PhpUser(StoredRow user, long server_id)
    {
        var result = new JsonObject
        {
            ["server_id"] = server_id,
            ["user_id"] = user.Id,
            ["user_guid"] = user.Guid,
        };
        foreach (var column in _php_user_columns.Where(c => user.Content[c] != null))
            result[column] = user.Content[column].DeepClone();
        foreach (var column in new[] { "user_division_ids", "user_division_cluster_ids", "user_division_sub_ids" })
            result[column] = user.Content[column]?.ToString() ?? string.Empty;
        return result;
    }

    /// <summary>
    /// change-password: the old password must be right (or the new one already set: the app asks
    /// every server id, and they share the users); the caller looks for "success". A new password
    /// has not expired.
    /// </summary>
    public static Task ChangePassword(Call call)
    {
        var user = call.Store.FindUser(call["verify_username"]);
        if (!Store.CheckPassword(user, call["verify_password"]) && !Store.CheckPassword(user, call["new_password"]))
            return call.Error("user or current password wrong", 403);
        if (string.IsNullOrEmpty(call["new_password"]))
            return call.Error("the new password is empty");

        call.Store.PutUser(user.Content["user_name"].ToString(), call["new_password"], new JsonObject { ["user_pass_is_expired"] = 0 });
        return call.Json(new JsonObject { ["result"] = "success" });
    }

    /// <summary>ping: the server's time and what it thinks of the credentials in the default parameters.</summary>
    public static Task Ping(Call call)
    {
        var user = call.Store.FindUser(call["user_name"]) ?? call.Store.FindUser(call["user_guid"]);
        return call.Json(new JsonObject
        {
            ["result"] = "success",
            ["server_time"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
            ["user_exists"] = user != null,
            ["is_password_correct"] = call.User != null,
            ["user_pass_is_expired"] = Json.Long(call.User?.Content["user_pass_is_expired"]) != 0,
        });
    }

    #endregion

    #region rows

    /// <summary>
    /// upload-rows: rows = JSON list of the app's queued rows ({id, type, table, queue_id, content, ...});
    /// the reply names the server id each one got.
    /// </summary>
    public static Task UploadRows(Call call)
    {
        if (call.User == null)
            return call.NotAuthenticated();

        var rows = JsonNode.Parse(call["rows"] ?? "[]") switch
        {
            JsonArray list => list.OfType<JsonObject>().ToList(),
            JsonObject one => new List<JsonObject> { one },
            _ => new List<JsonObject>(),
        };
        if (rows.Any(r => !Json.IsName(r["table"]?.ToString())))
            return call.Error("every row needs a table name");

        var stime = call.Store.NextStime();
        var stored = new JsonArray();
        foreach (var row in rows)
        {
            var content = row["content"] as JsonObject ?? new JsonObject();
            // passwords change only through change-password
            content.Remove("user_pass_hash");
            content.Remove("user_pass_hash2");
            var server_id = content["server_id"] != null ? Json.Long(content["server_id"]) : call.ServerId;
            var local_id = Json.Long(row["id"] ?? content["id"]);
            var saved = call.Store.SaveUploaded(row["table"].ToString(), server_id, row["type"]?.ToString(), local_id, row["queue_id"]?.ToString(), content, stime);
            stored.Add(new JsonObject { ["queue_id"] = row["queue_id"]?.DeepClone(), ["table"] = saved.Table, ["id"] = saved.Id });
        }
        return call.Json(new JsonObject { ["result"] = "success", ["rows"] = stored });
    }

    /// <summary>
    /// database-read: rows of table_name (one id, or those matching every filter value), with the
    /// response_columns; gzip'd JSON {result, rows, sql}. A filter's key is a column, or a column with
    /// the condition the app writes after it: "= ?", or "IN (?)" with a comma-separated value.
    /// </summary>
    public static Task DatabaseRead(Call call)
    {
        if (call.User == null)
            return call.NotAuthenticated();
        var table = call["table_name"];
        if (!Json.IsName(table))
            return call.Error("table_name is missing");

        var filter = JsonNode.Parse(call["filter"] ?? "{}") as JsonObject ?? new JsonObject();
        var columns = (call["response_columns"] ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries).ToHashSet();
        var id = call.Long("id");

        var rows = call.Store.Rows(table, call.ServerId)
            .Where(r => !r.Removed && (id == 0 || r.Id == id))
            .Select(r => DownloadStream.RowForApp(r, call.ServerId))
            .Where(r => filter.All(f => _matches(r, f.Key, f.Value?.ToString())))
            .Select(r => _only(r, columns))
            .ToArray();

        return call.GzipJson(new JsonObject
        {
            ["result"] = "success",
            ["rows"] = new JsonArray(rows),
            ["sql"] = $"rows of {table} (server {call.ServerId}) where id = {(id == 0 ? "any" : id)} and {filter.ToJsonString()}",
        });
    }

    /// <summary>
    /// database-write, the online write: write_type INSERT (a new row from row, or an empty one) or
    /// UPDATE_OR_INSERT (row by its id); gzip'd JSON {result, row} with the row as stored.
    /// </summary>
    public static Task DatabaseWrite(Call call)
    {
        if (call.User == null)
            return call.NotAuthenticated();
        var table = call["table_name"];
        if (!Json.IsName(table))
            return call.Error("table_name is missing");

        var row = JsonNode.Parse(string.IsNullOrEmpty(call["row"]) ? "{}" : call["row"]) as JsonObject ?? new JsonObject();
        var id = call["write_type"] == "INSERT" ? 0 : Json.Long(row["id"]);
        var saved = call.Store.Save(table, call.ServerId, id, row, call.Store.NextStime());

        return call.GzipJson(new JsonObject { ["result"] = "success", ["row"] = DownloadStream.RowForApp(saved, call.ServerId) });
    }

    private static bool _matches(JsonObject row, string key, string value)
    {
        var column_and_condition = key.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        var values = column_and_condition.Length > 1 && column_and_condition[1].Trim().StartsWith("IN", StringComparison.OrdinalIgnoreCase)
            ? (value ?? string.Empty).Split(',', StringSplitOptions.TrimEntries)
            : new[] { value };
        return values.Contains(row[column_and_condition[0]]?.ToString());
    }

    private static JsonObject _only(JsonObject row, HashSet<string> columns)
    {
        if (columns.Count == 0)
            return row;
        foreach (var key in row.Select(kv => kv.Key).Where(k => !columns.Contains(k) && k != "id" && k != "server_id").ToList())
            row.Remove(key);
        return row;
    }

    #endregion

    #region server facts

    /// <summary>
    /// server-list: the store's servers; one without url or api_url is reached here. A store that
    /// lists none has this stand-in as its one tenant server (id 1), as every user has a tenant.
    /// </summary>
    public static Task ServerList(Call call)
    {
        var servers = call.Store.Servers();
        if (servers.Count == 0)
            servers.Add(new JsonObject { ["server_id"] = 1, ["tenant_id"] = 1 });
        foreach (var server in servers)
        {
            server["url"] ??= call.BaseUrl;
            server["api_url"] ??= call.BaseUrl;
        }
        return call.Json(new JsonObject { ["result"] = "success", ["servers"] = new JsonArray(servers.ToArray()) });
    }

    /// <summary>download-config: the store's settings as one JSON object of key and value.</summary>
    public static Task Config(Call call) => call.Json(call.Store.Config());

    /// <summary>download-translation: the .po file of language from the store's translations folder.</summary>
    public static async Task Translation(Call call)
    {
        var language = call["language"];
        var path = Json.IsName(language) ? Path.Combine(call.Store.Folder, "translations", language + ".po") : null;
        if (path == null || !File.Exists(path))
        {
            await call.Error("no translation for language " + language, 404);
            return;
        }
        await call.Bytes(await File.ReadAllBytesAsync(path), "text/x-gettext-translation; charset=utf-8");
    }

    /// <summary>speed-test-upload: takes the data parameter; the caller looks for "success".</summary>
    public static Task SpeedTestUpload(Call call) =>
        call.Json(new JsonObject { ["result"] = "success", ["received_bytes"] = (call["data"] ?? string.Empty).Length });

    /// <summary>speed-test-download: count printable random bytes (at most 50 MB).</summary>
    public static Task SpeedTestDownload(Call call)
    {
        var bytes = new byte[Math.Clamp(call.Long("count"), 0, 50_000_000)];
        Random.Shared.NextBytes(bytes);
        for (int i = 0; i < bytes.Length; i++)
            bytes[i] = (byte)('a' + bytes[i] % 26);
        return call.Bytes(bytes, "text/plain");
    }

    #endregion
}
