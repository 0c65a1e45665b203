// Stand-in for the app's server, written from the app's callers (ZendHelper: POST
// <server>/app/api/<action>). It listens on 127.0.0.1 only and answers from its own store.
//
//   dotnet run --project stubs/server -- --port 5080 --store /tmp/alvitia-server --user demo:secret
//
// --port N        port on 127.0.0.1 (0: any free one)
// --store DIR     the store folder (created if missing)
// --user N:P[:R]  adds the user N with password P (and role R), or sets its password; repeatable
// --seed FILE     JSON with "users" [{user_name, password, other user columns}], "rows"
//                 {table: [{id, columns...; server_id 0 or missing = every server}]}, "config"
//                 {key: value} and "servers" [{server_id, ...}]; repeatable
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Http.Features;

namespace ServerStandIn;

public static class ServerApp
{
    private static readonly Dictionary<string, Func<Call, Task>> _actions = new Dictionary<string, Func<Call, Task>>
    {
        ["auth"] = Actions.Auth,
        ["change-password"] = Actions.ChangePassword,
        ["ping"] = Actions.Ping,
        ["server-list"] = Actions.ServerList,
        ["download-config"] = Actions.Config,
        ["download-translation"] = Actions.Translation,
        ["download-stream"] = DownloadStream.RunAsync,
        ["upload-rows"] = Actions.UploadRows,
        ["database-read"] = Actions.DatabaseRead,
        ["database-write"] = Actions.DatabaseWrite,
        ["upload-file"] = c => FileActions.Upload(c, "file"),
        ["upload-shop-asset"] = c => FileActions.Upload(c, "shop_asset"),
        ["download-files"] = c => FileActions.Download(c, "file"),
        ["download-shop-assets"] = c => FileActions.Download(c, "shop_asset"),
        ["view-file"] = c => FileActions.View(c, "file"),
        ["view-shop-asset"] = c => FileActions.View(c, "shop_asset"),
        ["upload-logs"] = FileActions.UploadLogs,
        ["check-resources"] = FileActions.CheckResources,
        ["get-resource"] = FileActions.GetResource,
        ["download-prepared-database"] = FileActions.PreparedDatabase,
        ["prepared-database-file"] = FileActions.PreparedDatabaseFile,
        ["speed-test-upload"] = Actions.SpeedTestUpload,
        ["speed-test-download"] = Actions.SpeedTestDownload,
    };

    public static int Main(string[] args)
    {
        WebApplication app;
        try
        {
            app = Build(args);
        }
        catch (ArgumentException ex)
        {
            Console.Error.WriteLine(ex.Message);
            Console.Error.WriteLine("usage: --port N --store DIR [--user NAME:PASSWORD[:ROLE]]... [--seed FILE]...");
            return 2;
        }
        app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine("server stand-in listening on " + string.Join(", ", app.Urls)));
        app.Run();
        return 0;
    }

    /// <summary>The stand-in from its command line, seeded and ready to start.</summary>
    public static WebApplication Build(string[] args)
    {
        string port = null, folder = null;
        var users = new List<string>();
        var seeds = new List<string>();
        for (int i = 0; i < args.Length; i++)
        {
            var value = i + 1 < args.Length ? args[i + 1] : throw new ArgumentException("missing value after " + args[i]);
            switch (args[i++])
            {
                case "--port": port = value; break;
                case "--store": folder = value; break;
                case "--user": users.Add(value); break;
                case "--seed": seeds.Add(value); break;
                default: throw new ArgumentException("unknown option " + args[i - 1]);
            }
        }
        if (!ushort.TryParse(port, out _) || string.IsNullOrEmpty(folder))
            throw new ArgumentException("--port and --store are needed");

        var store = new Store(folder);
        foreach (var seed in seeds)
            Seed(store, JsonNode.Parse(File.ReadAllText(seed)) as JsonObject ?? throw new ArgumentException(seed + " holds no JSON object"));
        foreach (var user in users)
        {
            var parts = user.Split(':');
            if (parts.Length < 2 || parts[0].Length == 0 || parts[1].Length == 0)
                throw new ArgumentException("--user needs NAME:PASSWORD[:ROLE]");
            store.PutUser(parts[0], parts[1], parts.Length > 2 ? new JsonObject { ["user_role"] = parts[2] } : null);
        }

        var builder = WebApplication.CreateSlimBuilder();
        builder.Services.AddSingleton(store);
        builder.WebHost.UseUrls("http://127.0.0.1:" + port);
        builder.WebHost.ConfigureKestrel(k => k.Limits.MaxRequestBodySize = 1L << 30);
        builder.Services.Configure<FormOptions>(f =>
        {
            f.ValueLengthLimit = int.MaxValue;
            f.MultipartBodyLengthLimit = 1L << 30;
        });
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        // the app may gzip its request bodies (BuildRequest's compress_request)
        builder.Services.AddRequestDecompression();

        var app = builder.Build();
        app.Lifetime.ApplicationStopped.Register(store.Dispose);
        // the editions' URLs end with "/" and the app adds "/app/api/...": "//app/api/auth"
        app.Use((http, next) =>
        {
            http.Request.Path = new PathString(Regex.Replace(http.Request.Path.Value ?? string.Empty, "/{2,}", "/"));
            return next(http);
        });
        app.UseRequestDecompression();
        app.UseRouting();
        app.MapMethods("/app/api/{action}/{**rest}", new[] { "GET", "POST" }, (HttpContext http, string action, string rest) => _dispatchAsync(http, store, action, rest));
        return app;
    }

    private static async Task _dispatchAsync(HttpContext http, Store store, string action, string rest)
    {
        var call = await Call.ReadAsync(http, store, action, rest);
        if (!_actions.TryGetValue(action, out var run))
        {
            await call.Error("unknown action " + action, 404);
            return;
        }
        try
        {
            await run(call);
        }
        catch (Exception ex) when (!http.Response.HasStarted)
        {
            Console.Error.WriteLine($"{action}: {ex}");
            await call.Error($"{action} failed: {ex.Message}", 500);
        }
    }

    /// <summary>Adds a seed file's users, rows, config and servers; rows it already holds unchanged keep their sync time.</summary>
    public static void Seed(Store store, JsonObject seed)
    {
        foreach (var user in (seed["users"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
        {
            var columns = (JsonObject)user.DeepClone();
            columns.Remove("password");
            store.PutUser(user["user_name"]?.ToString() ?? throw new ArgumentException("a seed user needs user_name"),
                          user["password"]?.ToString() ?? throw new ArgumentException("a seed user needs password"), columns);
        }

        var stime = store.NextStime();
        foreach (var (table, rows) in seed["rows"] as JsonObject ?? new JsonObject())
        {
            if (!Json.IsName(table))
                throw new ArgumentException("not a table name: " + table);
            foreach (var row in (rows as JsonArray ?? new JsonArray()).OfType<JsonObject>())
            {
                var id = Json.Long(row["id"]);
                var server_id = Json.Long(row["server_id"]);
                if (id <= 0)
                    throw new ArgumentException($"a seed row of {table} needs an id");
                var old = store.Get(table, server_id, id);
                if (old == null || !row.Where(kv => !Store.ServerColumns.Contains(kv.Key)).All(kv => JsonNode.DeepEquals(kv.Value, old.Content[kv.Key])))
                    store.Save(table, server_id, id, row, stime);
            }
        }

        foreach (var (key, value) in seed["config"] as JsonObject ?? new JsonObject())
            store.PutConfig(key, value?.ToString());
        foreach (var server in (seed["servers"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
            store.PutServer((JsonObject)server.DeepClone());
    }
}
