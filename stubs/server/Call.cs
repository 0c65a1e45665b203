// Stand-in for the app's server, written from the app's callers: one request and its reply.
// The app (ZendHelper.BuildRequest) puts its default parameters (server_id, user_guid, user_id,
// user_name, ...) into the query string, and their password and each caller's own parameters
// (AddParam) into the form body; view-file URLs carry theirs as path pairs (/file_guid/<guid>/thumb/1).
using System.IO.Compression;
using System.Text;
using System.Text.Json.Nodes;

namespace ServerStandIn;

public sealed class Call
{
    public HttpContext Http { get; }
    public Store Store { get; }
    public string Action { get; }

    private readonly IFormCollection _form;
    private readonly Dictionary<string, string> _path = new Dictionary<string, string>();
    private StoredRow _user;
    private bool _user_checked;

    private Call(HttpContext http, Store store, string action, IFormCollection form, string rest)
    {
        Http = http;
        Store = store;
        Action = action;
        _form = form;
        var pairs = (rest ?? string.Empty).Split('/', StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i + 1 < pairs.Length; i += 2)
            _path[pairs[i]] = Uri.UnescapeDataString(pairs[i + 1]);
    }

    public static async Task<Call> ReadAsync(HttpContext http, Store store, string action, string rest)
    {
        var form = http.Request.HasFormContentType ? await http.Request.ReadFormAsync() : null;
        return new Call(http, store, action, form, rest);
    }

    /// <summary>A parameter from the form body, the path pairs or the query string, in this order.</summary>
    public string this[string name]
    {
        get
        {
            if (_form != null && _form.TryGetValue(name, out var f))
                return f.ToString();
            if (_path.TryGetValue(name, out var p))
                return p;
            return Http.Request.Query.TryGetValue(name, out var q) ? q.ToString() : null;
        }
    }

    public long Long(string name) => long.TryParse(this[name], out var value) ? value : 0;

    public long ServerId => Long("server_id");

    /// <summary>A file the client sent as multipart part, or else a base64 parameter of that name.</summary>
    public byte[] Bytes(string name)
    {
        var file = _form?.Files.GetFile(name);
        if (file != null)
        {
            using var memory = new MemoryStream();
            file.CopyTo(memory);
            return memory.ToArray();
        }
        var text = this[name];
        return text == null ? null : Convert.FromBase64String(text);
    }

    /// <summary>
    /// The user the default parameters name (user_name, else user_guid, else user_id) if the
    /// password sent with them is theirs; null otherwise.
    /// </summary>
    public StoredRow User
    {
        get
        {
            if (!_user_checked)
            {
                _user_checked = true;
                var user = Store.FindUser(this["user_name"]) ?? Store.FindUser(this["user_guid"]);
                if (user == null && Long("user_id") != 0)
                    user = Store.Get("user", 0, Long("user_id"));
                _user = Store.CheckPassword(user, this["password"]) ? user : null;
            }
            return _user;
        }
    }

    /// <summary>The stand-in's own address, as the app reached it.</summary>
    public string BaseUrl => $"{Http.Request.Scheme}://{Http.Request.Host}/";

    #region replies

    public Task Json(JsonNode reply, int status = 200)
    {
        Http.Response.StatusCode = status;
        Http.Response.ContentType = "application/json; charset=utf-8";
        return Http.Response.WriteAsync(reply.ToJsonString());
    }

    /// <summary>The JSON reply gzip-compressed as a plain body, as WebSource unpacks it itself.</summary>
    public async Task GzipJson(JsonNode reply)
    {
        using var memory = new MemoryStream();
        using (var gzip = new GZipStream(memory, CompressionLevel.Fastest))
            gzip.Write(Encoding.UTF8.GetBytes(reply.ToJsonString()));
        await Bytes(memory.ToArray(), "application/octet-stream");
    }

    public Task Bytes(byte[] content, string content_type, int status = 200)
    {
        Http.Response.StatusCode = status;
        Http.Response.ContentType = content_type;
        return Http.Response.Body.WriteAsync(content).AsTask();
    }

    public Task Error(string message, int status = 400) =>
        Json(new JsonObject { ["result"] = "error", ["message"] = message }, status);

    public Task NotAuthenticated() => Error("not authenticated: user or password wrong", 401);

    #endregion
}

/// <summary>Small readers of the JSON the app sends.</summary>
public static class Json
{
    /// <summary>A number or numeric text as long; 1 for true; 0 for anything else.</summary>
    public static long Long(JsonNode node)
    {
        if (node is not JsonValue value)
            return 0;
        if (value.TryGetValue<long>(out var l))
            return l;
        if (value.TryGetValue<int>(out var i))
            return i;
        if (value.TryGetValue<double>(out var d))
            return (long)d;
        if (value.TryGetValue<bool>(out var b))
            return b ? 1 : 0;
        return value.TryGetValue<string>(out var s) && long.TryParse(s, out l) ? l : 0;
    }

    /// <summary>Comma separated ids ("5,9") as a set.</summary>
    public static HashSet<long> Ids(JsonNode node) =>
        (node?.ToString() ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries)
                                          .Select(s => long.TryParse(s.Trim(), out var id) ? id : 0).ToHashSet();

    /// <summary>Table and column names go into SQL text: letters, digits and underscores only.</summary>
    public static bool IsName(string name) =>
        !string.IsNullOrEmpty(name) && name.All(c => char.IsAsciiLetterOrDigit(c) || c == '_');
}
