using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using ALVITIA.Crypto;
using Microsoft.AspNetCore.Builder;
using ServerStandIn;
using Xunit;

namespace ALVITIA.Tests.Server
{
    /// <summary>
    /// The server stand-in (stubs/server) on a free loopback port, asked as the app's callers ask
    /// it. Until the app starts here, the replies are checked by the formats its readers expect.
    /// </summary>
    public sealed class ServerStandInTests : IAsyncLifetime
    {
        private const string _credentials = "server_id=1&user_name=demo&password=secret";

        private readonly string _store = Path.Combine(Path.GetTempPath(), "alvitia-server-" + Guid.NewGuid().ToString("N"));
        private readonly HttpClient _http = new HttpClient();
        private WebApplication _server;

        public async Task InitializeAsync()
        {
            _server = ServerApp.Build(new[] { "--port", "0", "--store", _store, "--user", "demo:secret" });
            await _server.StartAsync();
            _http.BaseAddress = new Uri(_server.Urls.First());
        }

        public async Task DisposeAsync()
        {
            await _server.StopAsync();
            _http.Dispose();
            Directory.Delete(_store, true);
        }

        private async Task<byte[]> _post(string action, string query, params (string, string)[] form)
        {
            var content = new FormUrlEncodedContent(form.Select(f => new KeyValuePair<string, string>(f.Item1, f.Item2)));
            using var response = await _http.PostAsync($"app/api/{action}?{query}", content);
            return await response.Content.ReadAsByteArrayAsync();
        }

        private async Task<JsonNode> _postJson(string action, string query, params (string, string)[] form) =>
            JsonNode.Parse(await _post(action, query, form));

        [Fact]
        public async Task AuthAcceptsTheRightPasswordWithAHashTheAppVerifiesAndRefusesAWrongOne()
        {
            var right = await _postJson("auth", "server_id=1", ("verify_username", "demo"), ("verify_password", "secret"));
            var wrong = await _postJson("auth", "server_id=1", ("verify_username", "demo"), ("verify_password", "guess"));

            Assert.True((bool)right["user_exists"] && (bool)right["is_password_correct"]);
            Assert.Equal("demo", (string)right["user_object"]["user_name"]);
            Assert.True(new StandardCryptographyService().PasswordVerify_Bcrypt("secret", (string)right["user_object"]["user_pass_hash"]));
            Assert.True((bool)wrong["user_exists"]);
            Assert.False((bool)wrong["is_password_correct"]);
            Assert.Null(wrong["user_object"]);
        }

        /// <summary>The download stream's frames as SyncService_DownloadData splits them: 0x1D, 10 digits of length, "command:data".</summary>
        private async Task<List<(string command, string data)>> _download(long latest_stime, string latest_ids)
        {
            var tables = new JsonArray(new JsonObject
            {
                ["metadata"] = new JsonObject { ["table_name"] = "shop" },
                ["latest_stime"] = latest_stime, ["latest_ids"] = latest_ids,
                ["latest_stime_deleted"] = 0, ["latest_ids_deleted"] = "",
                ["server_id"] = 1, ["do_cleanup"] = 0, ["sql_where"] = "",
            });
            using var gzipped = new MemoryStream();
            using (var gzip = new GZipStream(gzipped, CompressionMode.Compress))
                gzip.Write(Encoding.UTF8.GetBytes(tables.ToJsonString()));

            var body = await _post("download-stream", _credentials, ("use_binary_commands", "1"), ("tables_gzip_base64", Convert.ToBase64String(gzipped.ToArray())));
            var frames = new List<(string, string)>();
            for (int at = 0; at < body.Length;)
            {
                Assert.Equal(0x1d, body[at]);
                var length = int.Parse(Encoding.ASCII.GetString(body, at + 1, 10));
                var payload = Encoding.UTF8.GetString(body, at + 11, length);
                frames.Add((payload.Substring(0, payload.IndexOf(':')), payload.Substring(payload.IndexOf(':') + 1)));
                at += 11 + length;
            }
            return frames;
        }

        private Task<byte[]> _uploadRow(long id, string type, string content) =>
            _post("upload-rows", _credentials, ("rows", $"[{{\"id\":{id},\"type\":\"{type}\",\"table\":\"shop\",\"queue_id\":{Guid.NewGuid().GetHashCode()},\"content\":{content}}}]"));

        [Fact]
        public async Task DownloadStreamBringsARowNewerThanTheAppsAndMarksARemovedOneDeleted()
        {
            await _uploadRow(2000000001, "insert", "{\"shop_name\":\"Old\"}");
            var first = await _download(0, "");
            var statement = first.Single(f => f.command == "sql-transaction").data.Split('\x1f');
            var old_stime = long.Parse(statement.Last().Substring("ulong:".Length));

            await _uploadRow(2000000002, "insert", "{\"shop_name\":\"New\"}");
            await _uploadRow(1, "update", "{\"is_deleted\":1}");
            var second = await _download(old_stime, "1");

            Assert.Equal("sync-state", second.First().command);
            Assert.Equal(("done", ""), second.Last());
            var rows = second.Where(f => f.command == "sql-transaction").SelectMany(f => f.data.Split('\x1e')).ToList();
            Assert.Single(rows);
            Assert.StartsWith("INSERT OR REPLACE INTO \"shop\" (", rows[0]);
            Assert.Contains("\x1fstring:New\x1f", rows[0]);
            Assert.Contains("\x1fulong:201\x1f", rows[0]); // unique_key of id 2 on server 1: 2 * 100 + 1
            Assert.Matches(@"^1,\d+$", second.Single(f => f.command == "mark-deleted").data);
        }

        [Fact]
        public async Task AFileUploadedInChunksAfterItsRowIsDownloadedByTheRowsGuid()
        {
            await _post("upload-rows", _credentials, ("rows", "[{\"id\":3000000001,\"type\":\"insert\",\"table\":\"file\",\"content\":{\"file_guid\":\"F-1\"}}]"));
            await _post("upload-file", _credentials, ("file_name", "3000000001.jpg"), ("offset", "0"), ("is_last_chunk", "0"), ("data", Convert.ToBase64String(Encoding.ASCII.GetBytes("pho"))));
            await _post("upload-file", _credentials, ("file_name", "3000000001.jpg"), ("offset", "3"), ("is_last_chunk", "1"), ("data", Convert.ToBase64String(Encoding.ASCII.GetBytes("to"))));

            var zip = await _post("download-files", _credentials, ("thumb", "0"), ("file_guids", "F-1,F-2"));

            using var archive = new ZipArchive(new MemoryStream(zip));
            var entry = Assert.Single(archive.Entries);
            Assert.Equal("F-1", entry.FullName);
            Assert.Equal("photo", new StreamReader(entry.Open()).ReadToEnd());
        }
    }
}
