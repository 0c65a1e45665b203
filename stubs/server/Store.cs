// Stand-in for the app's server, written from the app's callers: the server's own store.
// One SQLite file (store.sqlite) in the store folder holds users, rows, files, logs, config and
// the server list; translations/<LANG>.po, resources/** and prepared-database.sqlite.lz are plain
// files in the same folder.
using System.Text.Json.Nodes;
using Microsoft.Data.Sqlite;

namespace ServerStandIn;

/// <summary>
/// One row of a table as the server keeps it. ServerId 0 means the row is served to every server
/// id the app asks for; Removed rows reach the app as mark-deleted, never as rows.
/// </summary>
public sealed record StoredRow(string Table, long ServerId, long Id, long Stime, bool Removed, JsonObject Content)
{
    public string Guid => (Content["guid"] ?? Content[Table + "_guid"])?.ToString();
}

public sealed class Store : IDisposable
{
    private const string _schema = @"
        CREATE TABLE IF NOT EXISTS rows (tbl TEXT NOT NULL, server_id INTEGER NOT NULL, id INTEGER NOT NULL, stime INTEGER NOT NULL, removed INTEGER NOT NULL, content TEXT NOT NULL, PRIMARY KEY (tbl, server_id, id));
        CREATE TABLE IF NOT EXISTS id_map (tbl TEXT NOT NULL, server_id INTEGER NOT NULL, local_id INTEGER NOT NULL, id INTEGER NOT NULL, PRIMARY KEY (tbl, server_id, local_id));
        CREATE TABLE IF NOT EXISTS queue_done (queue_id TEXT PRIMARY KEY, id INTEGER NOT NULL);
        CREATE TABLE IF NOT EXISTS files (kind TEXT NOT NULL, server_id INTEGER NOT NULL, file_name TEXT NOT NULL, local_id INTEGER NOT NULL, guid TEXT, content BLOB NOT NULL, PRIMARY KEY (kind, server_id, file_name));
        CREATE TABLE IF NOT EXISTS chunks (kind TEXT NOT NULL, server_id INTEGER NOT NULL, file_name TEXT NOT NULL, offset INTEGER NOT NULL, content BLOB NOT NULL, PRIMARY KEY (kind, server_id, file_name, offset));
        CREATE TABLE IF NOT EXISTS logs (server_id INTEGER NOT NULL, user_guid TEXT, received INTEGER NOT NULL, content TEXT NOT NULL);
        CREATE TABLE IF NOT EXISTS config (key TEXT PRIMARY KEY, value TEXT);
        CREATE TABLE IF NOT EXISTS servers (server_id INTEGER PRIMARY KEY, content TEXT NOT NULL);
        CREATE TABLE IF NOT EXISTS meta (key TEXT PRIMARY KEY, value INTEGER NOT NULL);";

    private readonly SqliteConnection _db;
    private readonly object _lock = new object();
    private SqliteTransaction _transaction;

    public string Folder { get; }

    public Store(string folder)
    {
        Folder = Path.GetFullPath(folder);
        Directory.CreateDirectory(Folder);
        _db = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = Path.Combine(Folder, "store.sqlite") }.ToString());
        _db.Open();
        Exec(_schema);
    }

    public void Dispose() => _db.Dispose();

    #region sql helpers

    private SqliteCommand _command(string sql, object[] args)
    {
        var command = _db.CreateCommand();
        command.CommandText = sql;
        command.Transaction = _transaction;
        for (int i = 0; i < args.Length; i++)
            command.Parameters.AddWithValue("$" + (i + 1), args[i] ?? DBNull.Value);
        return command;
    }

    /// <summary>Runs a statement; parameters are $1, $2, ... in the order given.</summary>
    public int Exec(string sql, params object[] args)
    {
        lock (_lock)
        {
            using var command = _command(sql, args);
            return command.ExecuteNonQuery();
        }
    }

    public List<object[]> Query(string sql, params object[] args)
    {
        lock (_lock)
        {
            using var command = _command(sql, args);
            using var reader = command.ExecuteReader();
            var result = new List<object[]>();
            while (reader.Read())
            {
                var values = new object[reader.FieldCount];
                reader.GetValues(values);
                result.Add(values.Select(v => v is DBNull ? null : v).ToArray());
            }
            return result;
        }
    }

    public object Scalar(string sql, params object[] args) => Query(sql, args).FirstOrDefault()?[0];

    /// <summary>Several steps as one unit (inner units join the outer one): no other request runs between them.</summary>
    public T Atomic<T>(Func<T> steps)
    {
        lock (_lock)
        {
            if (_transaction != null)
                return steps();
            try
            {
                _transaction = _db.BeginTransaction();
                var result = steps();
                _transaction.Commit();
                return result;
            }
            finally
            {
                _transaction.Dispose();
                _transaction = null;
            }
        }
    }

    #endregion

    #region rows

    /// <summary>
    /// The sync time of a write: unix seconds, but always above the last one handed out, so that
    /// "newer than what the app holds" never misses a write made in the same second.
    /// </summary>
    public long NextStime() => Atomic(() =>
    {
        var last = Convert.ToInt64(Scalar("SELECT value FROM meta WHERE key = 'stime'") ?? 0L);
        var stime = Math.Max(DateTimeOffset.UtcNow.ToUnixTimeSeconds(), last + 1);
        Exec("INSERT OR REPLACE INTO meta (key, value) VALUES ('stime', $1)", stime);
        return stime;
    });

    private static StoredRow _row(object[] r) =>
        new StoredRow((string)r[0], (long)r[1], (long)r[2], (long)r[3], (long)r[4] != 0, (JsonObject)JsonNode.Parse((string)r[5]));

    /// <summary>Rows of a table served to one server id: its own rows and the shared ones (server id 0).</summary>
    public List<StoredRow> Rows(string table, long server_id) =>
        Query("SELECT tbl, server_id, id, stime, removed, content FROM rows WHERE tbl = $1 AND server_id IN ($2, 0) ORDER BY id", table, server_id)
            .Select(_row).ToList();

    public StoredRow Get(string table, long server_id, long id) =>
        Query("SELECT tbl, server_id, id, stime, removed, content FROM rows WHERE tbl = $1 AND server_id IN ($2, 0) AND id = $3 ORDER BY server_id DESC", table, server_id, id)
            .Select(_row).FirstOrDefault();

    public void Put(StoredRow row) =>
        Exec("INSERT OR REPLACE INTO rows (tbl, server_id, id, stime, removed, content) VALUES ($1, $2, $3, $4, $5, $6)",
             row.Table, row.ServerId, row.Id, row.Stime, row.Removed ? 1 : 0, row.Content.ToJsonString());

    /// <summary>Columns the server sets itself; a client's value for them is not taken over.</summary>
    public static readonly HashSet<string> ServerColumns = new HashSet<string> { "id", "server_id", "unique_key", "stime", "primary_key" };

    /// <summary>
    /// Writes values into a row: into the existing row with that id, or into a new one (with that
    /// id, or the next free one). is_deleted = 1 removes the row.
    /// </summary>
    public StoredRow Save(string table, long server_id, long id, JsonObject values, long stime) => Atomic(() =>
    {
        var old = id > 0 ? Get(table, server_id, id) : null;
        if (id <= 0)
            id = 1 + Convert.ToInt64(Scalar("SELECT MAX(id) FROM rows WHERE tbl = $1 AND server_id IN ($2, 0)", table, server_id) ?? 0L);

        var content = old?.Content ?? new JsonObject();
        foreach (var (key, value) in values)
        {
            if (!ServerColumns.Contains(key))
                content[key] = value?.DeepClone();
        }

        var removed = Json.Long(content["is_deleted"]) == 1;
        var row = new StoredRow(table, old?.ServerId ?? server_id, id, stime, removed, content);
        Put(row);
        return row;
    });

    /// <summary>
    /// Stores one queued row as the app uploads it. A queue id seen before gives the same answer
    /// again (the app retries); the app's own id of a new row is mapped to the server's id, so a
    /// later update of the same local row lands on the same server row.
    /// </summary>
    public StoredRow SaveUploaded(string table, long server_id, string type, long local_id, string queue_id, JsonObject content, long stime) => Atomic(() =>
    {
        if (!string.IsNullOrEmpty(queue_id) && Scalar("SELECT id FROM queue_done WHERE queue_id = $1", queue_id) is long done
            && Get(table, server_id, done) is StoredRow again)
            return again;

        var id = Convert.ToInt64(Scalar("SELECT id FROM id_map WHERE tbl = $1 AND server_id = $2 AND local_id = $3", table, server_id, local_id) ?? 0L);
        if (id == 0 && type != "insert" && Get(table, server_id, local_id) != null)
            id = local_id;

        var is_new = id == 0;
        var row = Save(table, server_id, id, content, stime);
        if (is_new && local_id != 0)
            Exec("INSERT OR REPLACE INTO id_map (tbl, server_id, local_id, id) VALUES ($1, $2, $3, $4)", table, server_id, local_id, row.Id);
        if (!string.IsNullOrEmpty(queue_id))
            Exec("INSERT OR REPLACE INTO queue_done (queue_id, id) VALUES ($1, $2)", queue_id, row.Id);
        // a file uploaded before its row gets the row's guid now
        Exec("UPDATE files SET guid = $1 WHERE kind = $2 AND server_id = $3 AND local_id = $4 AND guid IS NULL", row.Guid, table, server_id, local_id);
        return row;
    });

    /// <summary>The row a local id of the app stands for: mapped at its upload, or a server id already.</summary>
    public StoredRow ByLocalId(string table, long server_id, long local_id)
    {
        var id = Convert.ToInt64(Scalar("SELECT id FROM id_map WHERE tbl = $1 AND server_id = $2 AND local_id = $3", table, server_id, local_id) ?? local_id);
        return Get(table, server_id, id);
    }

    #endregion

    #region users (rows of table "user", shared by all server ids)

    public StoredRow FindUser(string name_or_guid)
    {
        if (string.IsNullOrEmpty(name_or_guid))
            return null;

        var names = new[] { "user_name", "user_name_alias", "user_name_alias2", "user_name_alias3" };
        return Rows("user", 0).FirstOrDefault(u => !u.Removed
            && (string.Equals(u.Guid, name_or_guid, StringComparison.OrdinalIgnoreCase)
                || names.Any(n => string.Equals(u.Content[n]?.ToString(), name_or_guid, StringComparison.OrdinalIgnoreCase))));
    }

    public static bool CheckPassword(StoredRow user, string password) =>
        user != null && !string.IsNullOrEmpty(password)
        && new[] { "user_pass_hash", "user_pass_hash2" }.Select(k => user.Content[k]?.ToString())
                                                        .Any(h => !string.IsNullOrEmpty(h) && BCrypt.Net.BCrypt.Verify(password, h));

    /// <summary>Adds a user or updates its password and columns; bcrypt "$2y$" hashes as the app checks them.</summary>
    public StoredRow PutUser(string name, string password, JsonObject columns)
    {
        var user = FindUser(name);
        var values = (JsonObject)columns?.DeepClone() ?? new JsonObject();
        values["user_name"] = name;
        if (user == null)
            values["guid"] = System.Guid.NewGuid().ToString().ToUpperInvariant();
        if (!CheckPassword(user, password))
            values["user_pass_hash"] = BCrypt.Net.BCrypt.HashPassword(password, BCrypt.Net.BCrypt.GenerateSalt(10, 'y'));

        // an unchanged user keeps its sync time
        if (user != null && values.All(kv => JsonNode.DeepEquals(kv.Value, user.Content[kv.Key])))
            return user;
        return Save("user", 0, user?.Id ?? 0, values, NextStime());
    }

    #endregion

    #region files

    public void PutChunk(string kind, long server_id, string file_name, long offset, byte[] content) =>
        Exec("INSERT OR REPLACE INTO chunks (kind, server_id, file_name, offset, content) VALUES ($1, $2, $3, $4, $5)", kind, server_id, file_name, offset, content);

    /// <summary>Joins a file's chunks once they run without gap from offset 0; null while one is missing.</summary>
    public byte[] JoinChunks(string kind, long server_id, string file_name)
    {
        var parts = Query("SELECT offset, content FROM chunks WHERE kind = $1 AND server_id = $2 AND file_name = $3 ORDER BY offset", kind, server_id, file_name);
        var joined = new MemoryStream();
        foreach (var part in parts)
        {
            if ((long)part[0] != joined.Length)
                return null;
            joined.Write((byte[])part[1]);
        }
        return joined.ToArray();
    }

    public void PutFile(string kind, long server_id, string file_name, long local_id, string guid, byte[] content) => Atomic(() =>
    {
        Exec("INSERT OR REPLACE INTO files (kind, server_id, file_name, local_id, guid, content) VALUES ($1, $2, $3, $4, $5, $6)", kind, server_id, file_name, local_id, guid, content);
        return Exec("DELETE FROM chunks WHERE kind = $1 AND server_id = $2 AND file_name = $3", kind, server_id, file_name);
    });

    public byte[] FileByGuid(string kind, string guid) =>
        (byte[])Scalar("SELECT content FROM files WHERE kind = $1 AND guid = $2 COLLATE NOCASE", kind, guid);

    #endregion

    #region logs, config, servers

    public void AddLog(long server_id, string user_guid, string content) =>
        Exec("INSERT INTO logs (server_id, user_guid, received, content) VALUES ($1, $2, $3, $4)", server_id, user_guid, DateTimeOffset.UtcNow.ToUnixTimeSeconds(), content);

    public JsonObject Config() =>
        new JsonObject(Query("SELECT key, value FROM config ORDER BY key").Select(r => KeyValuePair.Create((string)r[0], (JsonNode)JsonValue.Create((string)r[1]))));

    public void PutConfig(string key, string value) => Exec("INSERT OR REPLACE INTO config (key, value) VALUES ($1, $2)", key, value);

    public List<JsonObject> Servers() =>
        Query("SELECT content FROM servers ORDER BY server_id").Select(r => (JsonObject)JsonNode.Parse((string)r[0])).ToList();

    public void PutServer(JsonObject server) =>
        Exec("INSERT OR REPLACE INTO servers (server_id, content) VALUES ($1, $2)", Json.Long(server["server_id"]), server.ToJsonString());

    #endregion
}
