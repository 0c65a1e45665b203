// Stand-in for the app's server, written from the app's callers: the framed download stream that
// SyncService_DownloadData reads. Each frame is 0x1D, the payload's byte length as 10 ASCII digits,
// and the payload "command:data". A sql-transaction's data holds statements split by 0x1E; a
// statement is its SQL, then one "type:value" per parameter, split by 0x1F (types string, ulong,
// null).
using System.Globalization;
using System.IO.Compression;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace ServerStandIn;

public static class DownloadStream
{
    private const char _record_separator = '\x1e';
    private const char _unit_separator = '\x1f';
    private const int _statements_per_transaction = 200;
    private const int _keys_per_frame = 5000;

    /// <summary>download-stream: tables_gzip_base64 is the app's gzip'd JSON list of what it holds per table.</summary>
    public static async Task RunAsync(Call call)
    {
        if (call.User == null)
        {
            await call.NotAuthenticated();
            return;
        }

        var tables = ReadTables(call["tables_gzip_base64"]);
        call.Http.Response.ContentType = "application/octet-stream";
        var body = call.Http.Response.Body;

        await WriteFrameAsync(body, "sync-state", $"server {call.ServerId}: {tables.Count} tables requested by {call.User.Content["user_name"]}");
        foreach (var table in tables.OfType<JsonObject>())
        {
            await _writeTableAsync(call, body, table);
            await body.FlushAsync();
        }
        await WriteFrameAsync(body, "done", string.Empty);
    }

    public static JsonArray ReadTables(string gzip_base64)
    {
        if (string.IsNullOrEmpty(gzip_base64))
            return new JsonArray();
        using var input = new MemoryStream(Convert.FromBase64String(gzip_base64));
        using var gzip = new GZipStream(input, CompressionMode.Decompress);
        return JsonNode.Parse(gzip) as JsonArray ?? new JsonArray();
    }

    public static async Task WriteFrameAsync(Stream body, string command, string data)
    {
        var payload = Encoding.UTF8.GetBytes(command + ":" + data);
        await body.WriteAsync(Encoding.ASCII.GetBytes("\x1d" + payload.Length.ToString("D10")));
        await body.WriteAsync(payload);
    }

    /// <summary>
    /// One table: its rows newer than the app's latest_stime (or as new, but not among latest_ids),
    /// its removed rows newer than latest_stime_deleted as mark-deleted, and with do_cleanup the
    /// unique keys of all its rows, so the app drops what the server no longer has.
    /// </summary>
    private static async Task _writeTableAsync(Call call, Stream body, JsonObject info)
    {
        var (name, columns) = TableOf(info["metadata"]);
        if (!Json.IsName(name))
            return;

        var server_id = info["server_id"] != null ? Json.Long(info["server_id"]) : call.ServerId;
        var latest = Json.Long(info["latest_stime"]);
        var latest_ids = Json.Ids(info["latest_ids"]);
        var latest_deleted = Json.Long(info["latest_stime_deleted"]);
        var latest_ids_deleted = Json.Ids(info["latest_ids_deleted"]);
        var filter = GuidFilter(info["sql_where"]?.ToString());

        var rows = call.Store.Rows(name, server_id).Where(filter).ToList();
        var fresh = rows.Where(r => !r.Removed && (r.Stime > latest || (r.Stime == latest && !latest_ids.Contains(r.Id)))).ToList();
        var removed = rows.Where(r => r.Removed && (r.Stime > latest_deleted || (r.Stime == latest_deleted && !latest_ids_deleted.Contains(r.Id)))).ToList();

        await WriteFrameAsync(body, "progress-title", "Download " + name);
        await WriteFrameAsync(body, "table-data-start", name);
        for (int i = 0; i < fresh.Count; i += _statements_per_transaction)
        {
            var statements = fresh.Skip(i).Take(_statements_per_transaction).Select(r => InsertStatement(name, RowForApp(r, server_id), columns));
            await WriteFrameAsync(body, "sql-transaction", string.Join(_record_separator, statements));
            await WriteFrameAsync(body, "progress", $"{Math.Min(i + _statements_per_transaction, fresh.Count)}:{fresh.Count}");
        }
        foreach (var row in removed)
            await WriteFrameAsync(body, "mark-deleted", $"{row.Id},{row.Stime}");
        await WriteFrameAsync(body, "table-data-stop", name);

        if (Json.Long(info["do_cleanup"]) == 1)
        {
            // the app looks the keys up by binary search: ascending
            var keys = rows.Where(r => !r.Removed).Select(r => UniqueKey(r.Id, server_id)).OrderBy(k => k).ToList();
            await WriteFrameAsync(body, "table-cleanup-start", name);
            await WriteFrameAsync(body, "table-cleanup-unique-key-count", keys.Count.ToString());
            for (int i = 0; i < keys.Count; i += _keys_per_frame)
                await WriteFrameAsync(body, "table-cleanup-unique-keys", string.Join(",", keys.Skip(i).Take(_keys_per_frame)));
            await WriteFrameAsync(body, "table-cleanup-stop", name);
        }
    }

    /// <summary>The app reads a row's id back from its unique key as floor(key / 100).</summary>
    public static long UniqueKey(long id, long server_id) => id * 100 + server_id;

    /// <summary>A row as the app's table holds it: its values and the columns the server sets.</summary>
    public static JsonObject RowForApp(StoredRow row, long server_id)
    {
        var content = (JsonObject)row.Content.DeepClone();
        foreach (var key in Store.ServerColumns)
            content.Remove(key);
        content["id"] = row.Id;
        content["server_id"] = server_id;
        content["unique_key"] = UniqueKey(row.Id, server_id);
        content["stime"] = row.Stime;
        return content;
    }

    /// <summary>
    /// The table's name and columns from the metadata the app sends (Table.WriteJson): an object
    /// with table_name (or name) and columns (names, objects with a name, or an object keyed by
    /// name), or just the name. Without columns every value of the row is sent.
    /// </summary>
    public static (string name, HashSet<string> columns) TableOf(JsonNode metadata)
    {
        if (metadata is JsonValue)
            return (metadata.ToString(), null);
        if (metadata is not JsonObject meta)
            return (null, null);

        var name = (meta["table_name"] ?? meta["name"] ?? meta["TableName"])?.ToString();
        var columns = meta["columns"] switch
        {
            JsonArray list => list.Select(c => c is JsonObject o ? (o["name"] ?? o["column_name"])?.ToString() : c?.ToString()).ToHashSet(),
            JsonObject map => map.Select(kv => kv.Key).ToHashSet(),
            _ => null,
        };
        return (name, columns);
    }

    /// <summary>
    /// The app narrows file and shop_asset rows with sql_where " file_guid IN (...)"; that one form
    /// is applied here, the text itself is never run.
    /// </summary>
    public static Func<StoredRow, bool> GuidFilter(string sql_where)
    {
        var match = Regex.Match(sql_where ?? string.Empty, @"^\s*(\w+)\s+IN\s*\(([^)]*)\)\s*$", RegexOptions.IgnoreCase);
        if (!match.Success)
            return _ => true;

        var column = match.Groups[1].Value;
        var values = match.Groups[2].Value.Split(',').Select(v => v.Trim().Trim('\'', '"')).ToHashSet(StringComparer.OrdinalIgnoreCase);
        return row => values.Contains(row.Content[column]?.ToString() ?? string.Empty);
    }

    public static string InsertStatement(string table, JsonObject row, HashSet<string> columns)
    {
        var values = row.Where(kv => Json.IsName(kv.Key) && (columns == null || columns.Contains(kv.Key))).ToList();
        var sql = new StringBuilder();
        sql.Append($"INSERT OR REPLACE INTO \"{table}\" (");
        sql.Append(string.Join(", ", values.Select(kv => $"\"{kv.Key}\"")));
        sql.Append(") VALUES (").Append(string.Join(", ", values.Select(_ => "?"))).Append(')');
        foreach (var (_, value) in values)
            sql.Append(_unit_separator).Append(Parameter(value));
        return sql.ToString();
    }

    /// <summary>
    /// A value as the app binds it: whole numbers from 0 up as ulong, null as null, the rest as text;
    /// a time the app uploads written out ("yyyy-MM-dd HH:mm:ss", UTC) goes back as the seconds its
    /// timestamp columns hold.
    /// </summary>
    public static string Parameter(JsonNode value)
    {
        switch (value?.GetValueKind())
        {
            case null:
            case JsonValueKind.Null:
                return "null:";
            case JsonValueKind.True:
                return "ulong:1";
            case JsonValueKind.False:
                return "ulong:0";
            case JsonValueKind.Number:
                var number = value.ToJsonString();
                return ulong.TryParse(number, out _) ? "ulong:" + number : "string:" + number;
            case JsonValueKind.String:
                if (DateTime.TryParseExact(value.GetValue<string>(), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var time))
                    return "ulong:" + new DateTimeOffset(time).ToUnixTimeSeconds();
                return "string:" + _clean(value.GetValue<string>());
            default:
                return "string:" + _clean(value.ToJsonString());
        }
    }

    /// <summary>The separators may not occur inside a value.</summary>
    private static string _clean(string text) => text.Replace(_record_separator, ' ').Replace(_unit_separator, ' ').Replace('\x1d', ' ');
}
