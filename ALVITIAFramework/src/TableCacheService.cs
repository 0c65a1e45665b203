using System;
using System.IO;
using System.Linq;
using ALVITIA.DatabaseQueries;
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Logging;
using ALVITIA.Standard;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ALVITIA.ViewModels;
using System.Collections.Immutable;

namespace ALVITIA.Framework
{
	/// <summary>
	/// Extension methods over the two cache tables. Every reader returns a neutral value (0, Epoch
	/// or empty string) for null or dummy table types instead of querying.
	/// </summary>
	public static class TableCacheService
	{
		/// <summary>
		/// Warning! Do not change the name of these tables, as it is referred to by the plugin 
		/// </summary>
		public static readonly string TABLENAME_METADATA = "_table_metadata_v4";
		/// <summary>
		/// The deleted table keeps one row per deleted id, tagged with table, server and the time
		/// of deletion.
		/// </summary>
		public static readonly string TABLENAME_DELETED = "_cache_deleted_v2";

        public static async Task CreateMetadataTableAsync(LockedInternalConnection connection)
        {
			// UNIQUE with ON CONFLICT REPLACE keeps at most one metadata row per table and server
			// pair, so a second insert for the same pair overwrites the first.
			await connection.ExecuteAsync(
			"CREATE TABLE IF NOT EXISTS `" + TABLENAME_METADATA + "` ( `table_name` TEXT, `server_id` INTEGER, `count` INTEGER, `latest_stime` INTEGER, `latest_ids` TEXT, `latest_stime_deleted` INTEGER, `latest_ids_deleted` TEXT, UNIQUE(table_name, server_id) ON CONFLICT REPLACE )");

			await connection.ExecuteAsync(
			"CREATE TABLE IF NOT EXISTS `" + TABLENAME_DELETED + "` ( `table_name_deleted` TEXT, `server_id_deleted` INTEGER, `id_deleted` INTEGER, `stime_deleted` INTEGER)");
        }

        /// <summary>
        /// Returns the cached row count for the table. If the cached count is zero, the cache is updated and the count is read again.
        /// </summary>
        public static long CachedCount(this IDatabaseConnection connection, TableType table)
		{
            const string methodName = nameof(CachedCount);
            if (table.IsNullOrDummyTableType())
                return 0;

			// Sums over all servers, so the result is the table's total across every server row.
			// SUM over no rows yields NULL, which reads back as zero here.
			var count = connection.ExecuteScalar<long>("SELECT SUM(count) FROM " + TABLENAME_METADATA + " WHERE table_name = ?", (string)table);

            // A zero count can also mean an empty table, in which case the cache is rebuilt on
            // every call.
            if(count <= 0)
            {
                // if the value is zero, maybe the cache was just invalidated, update it and try again
                UpdateCache(connection, table);
                count = connection.ExecuteScalar<long>("SELECT SUM(count) FROM " + TABLENAME_METADATA + " WHERE table_name = ?", (string)table);
            }

			Log.Information($"{methodName}: table {(string)table}: result = {count}");

            return count;
        }

		/// <summary>
		/// Returns max(stime) in cache for the given table and server. If server_id is zero, no filtering occurs.
		/// </summary>
		public static UnixTimestamp CachedLatestSyncTime(this IDatabaseConnection connection, TableType table, ServerIdentifier server_id)
		{
			if (table.IsNullOrDummyTableType())
				return UnixTimestamp.Epoch;

			UnixTimestamp stime;
			// Server id zero means no filter. With several server rows, ExecuteScalar returns the
			// first row's value, not a maximum.
			if (server_id != ServerIdentifier.None)
				stime = connection.ExecuteScalar<UnixTimestamp>(@"SELECT latest_stime FROM " + TABLENAME_METADATA + " WHERE table_name = ?" +
					@" AND server_id = ?", (string)table, (int)server_id);
			else
				stime = connection.ExecuteScalar<UnixTimestamp>(@"SELECT latest_stime FROM " + TABLENAME_METADATA + " WHERE table_name = ?", (string)table
                );
            return stime;
		}

		/// <summary>
		/// Checks that the table + server_id pairing exists in the cache. If not, it updates the cache.
		/// </summary>
		public static void CheckExists(this IDatabaseConnection connection, TableType table, ServerIdentifier server_id)
        {
            if (table.IsNullOrDummyTableType())
                return;

            long rowid;
			if (server_id != ServerIdentifier.None)
				rowid = connection.ExecuteScalar<long>(@"SELECT rowid FROM " + TABLENAME_METADATA + " WHERE table_name = ?" +
					@" AND server_id = ?", (string)table, (int)server_id);
			else
				rowid = connection.ExecuteScalar<long>(@"SELECT rowid FROM " + TABLENAME_METADATA + " WHERE table_name = ?", (string)table);
			// No matching row gives rowid 0. The cache is then rebuilt for every server, not just
			// the requested one.
			if (rowid == 0)
			{
				// this table is missing from the cache. Add it.
				UpdateCache(connection, table);
			}
		}

		/// <summary>
		/// Returns all ids with the latest stime in local cache for the given table and server_id. If server_id is zero, no filtering occurs.
		/// </summary>
		public static string CachedLatestIds(this IDatabaseConnection connection, TableType table, ServerIdentifier server_id)
		{
            if (table.IsNullOrDummyTableType())
                return "";

			string ids;
			if (server_id != ServerIdentifier.None)
				ids = connection.ExecuteScalar<string>(@"SELECT latest_ids FROM " + TABLENAME_METADATA + " WHERE table_name = ?" +
					@" AND server_id = ?", (string)table, (int)server_id);
			else
				ids = connection.ExecuteScalar<string>(@"SELECT latest_ids FROM " + TABLENAME_METADATA + " WHERE table_name = ?", (string)table
                );
            return ids;
		}

		/// <summary>
		/// Deleted counterpart of CachedLatestSyncTime, with the same zero-server rule.
		/// </summary>
		public static UnixTimestamp CachedLatestSyncTimeDeleted(this IDatabaseConnection connection, TableType table, ServerIdentifier server_id)
		{
            if (table.IsNullOrDummyTableType())
                return UnixTimestamp.Epoch;

			UnixTimestamp stime;
			if (server_id != ServerIdentifier.None)
				stime = connection.ExecuteScalar<UnixTimestamp>(@"SELECT latest_stime_deleted FROM " + TABLENAME_METADATA + " WHERE table_name = ?" +
					@" AND server_id = ?", (string)table, (int)server_id);
			else
				stime = connection.ExecuteScalar<UnixTimestamp>(@"SELECT latest_stime_deleted FROM " + TABLENAME_METADATA + " WHERE table_name = ?", (string)table
                );
            return stime;
		}

		/// <summary>
		/// Deleted counterpart of CachedLatestIds. Returns the comma-separated ids that share the
		/// latest deletion time.
		/// </summary>
		public static string CachedLatestIdsDeleted(this IDatabaseConnection connection, TableType table, ServerIdentifier server_id)
		{
            if (table.IsNullOrDummyTableType())
                return "";

			string ids;
			if (server_id != ServerIdentifier.None)
				ids = connection.ExecuteScalar<string>(@"SELECT latest_ids_deleted FROM " + TABLENAME_METADATA + " WHERE table_name = ?" +
					@" AND server_id = ?", (string)table, (int)server_id);
			else
				ids = connection.ExecuteScalar<string>(@"SELECT latest_ids_deleted FROM " + TABLENAME_METADATA + " WHERE table_name = ?", (string)table
                );
            return ids;
		}

		/// <summary>
		/// Call this when a cached value is invalidated, so that the next call to any CachedTXYZ function will query the actual table to get the current value of TXYZ. Does NOT free any space or otherwise compromise larger atomic actions, like TransactionScope. This function is pretty quick.
		/// </summary>
		public static void ResetCache(this IDatabaseConnection connection, TableType table)
		{
            if (!_checkConnection(connection, $"table name {table}"))
                return;

			// Removing the metadata rows makes CachedCount see zero and rebuild on its next call.
			// The recorded deletions for this table are dropped as well.
			connection.Execute(@"DELETE FROM " + TABLENAME_METADATA + " WHERE table_name = ?", (string)table);
			connection.Execute(@"DELETE FROM " + TABLENAME_DELETED + " WHERE table_name_deleted = ?", (string)table);
		}

		/// <summary>
		/// Updates cache for all known servers.
		/// </summary>
		public static void UpdateCache(this IDatabaseConnection connection, TableType table)
		{
            if (!_checkConnection(connection, $"table name {table}"))
                return;

			var all_servers = connection.Wrapper.Get<ServerService>().GetAll();
            // An empty server list leaves the cache untouched, so the cached values keep reading
            // as empty.
            if(all_servers.Length == 0)
            {
                Log.Fatal($"Cannot update cache, server list is null (table name {table}) {Environment.StackTrace}");
                return;
            }

			foreach (var server in all_servers)
				_updateCache(connection, table, server.ServerId);
		}

		/// <summary>
		/// Updates th cache for the given table and server id.
		/// </summary>
		public static void UpdateCache(this IDatabaseConnection connection, TableType table, ServerIdentifier server_id)
		{
            if (!_checkConnection(connection, $"table name {table}, server_id {server_id}"))
                return;

			_updateCache(connection, table, server_id);
		}

		static bool _checkConnection(IDatabaseConnection connection, string v)
		{
            if (connection == null)
            {
                Log.Fatal("Cannot update cache, database connection is null (" + v + ") " + Environment.StackTrace);
                return false;
            }
            return true;
        }

		/// <summary>
		/// Does NOT record the delete on the server. Remember to do that!
		/// </summary>
		public static void MarkDeleted(this IDatabaseConnection connection, TableType table, ServerIdentifier server_id, UnixTimestamp stime_deleted, ImmutableArray<long> ids_deleted)
		{
			if (table.IsNullOrDummyTableType())
				return;

			// Replaces rather than appends. Only the latest batch of deletions per table and
			// server is kept. This delete runs outside the transaction that follows.
			connection.Execute(@"DELETE FROM " + TABLENAME_DELETED + " WHERE server_id_deleted = ? AND table_name_deleted = ?", (int)server_id, (string)table);
			// The inserts share one transaction, so each batch is written all at once or not at
			// all.
			connection.RunInTransaction(() =>
			{
				foreach (var id in ids_deleted)
				{
					connection.Execute(@"INSERT INTO " + TABLENAME_DELETED + " (server_id_deleted, table_name_deleted, id_deleted, stime_deleted) VALUES (?, ?, ?, ?)", (int)server_id, (string)table, id, stime_deleted.UnixTimeSeconds);
				}
			});
		}

		/// <summary>
		/// Recomputes count, latest stime and ids, and their deleted counterparts for the given table and server, then logs the sync state.
		/// </summary>
		private static void _updateCache(this IDatabaseConnection connection, TableType table, ServerIdentifier server_id)
		{
			// Tables without a model type are never cached.
			if (table.ModelType == null)
				return;

			if (table.IsNullOrDummyTableType())
				return;

			// Ids at or above OFFSET_QUEUE_ID_TRANSLATE are left out of the count and the stime.
			// COUNT is filtered by server, so each server row holds that server's count and
			// CachedCount's sum gives the table total. The parameter order must follow the
			// placeholders: table, server, server, server, table, server. The
			// REPLACE leaves the ids columns NULL, so the two updates below must run after it.
			connection.Execute(@"REPLACE INTO " + TABLENAME_METADATA + " (table_name, server_id, count, latest_stime, latest_stime_deleted) VALUES (?, ?, " +
				@"(SELECT COUNT(rowid) FROM " + table + @" WHERE id < " + ALVITIA.DatabaseSchema.Model.OFFSET_QUEUE_ID_TRANSLATE + @" AND server_id = ?), " +
                @"(SELECT MAX(stime) FROM " + table + @" WHERE id < " + ALVITIA.DatabaseSchema.Model.OFFSET_QUEUE_ID_TRANSLATE + @" AND server_id = ?), " +
				@"(SELECT MAX(stime_deleted) FROM " + TABLENAME_DELETED + @" WHERE table_name_deleted = ? AND server_id_deleted = ?)" +
				")", (string)table, (int)server_id, (int)server_id, (int)server_id, (string)table, (int)server_id);
			// latest_ids inside the subquery refers to the metadata row being updated. For
			// example, if rows 5 and 9 both have the maximum stime, the value becomes "5,9".
			connection.Execute(@"UPDATE " + TABLENAME_METADATA + " SET latest_ids = (SELECT GROUP_CONCAT(id) FROM " + table + @" WHERE stime = latest_stime AND id < " + ALVITIA.DatabaseSchema.Model.OFFSET_QUEUE_ID_TRANSLATE + " AND server_id = ?" +
			@") WHERE table_name = ? AND server_id = ?", (int)server_id, (string)table, (int)server_id);
			// Same pattern for deletions. Deleted ids whose stime_deleted equals the newest
			// deletion time get joined.
			connection.Execute(@"UPDATE " + TABLENAME_METADATA + " SET latest_ids_deleted = (SELECT GROUP_CONCAT(id_deleted) FROM "
				+ TABLENAME_DELETED + @" WHERE stime_deleted = latest_stime_deleted AND server_id_deleted = ?"
				+ @" AND table_name_deleted = ?) WHERE table_name = ? AND server_id = ?", (int)server_id, (string)table, (string)table, (int)server_id);

			LogSyncState(connection, table, server_id);
		}

		/// <summary>
		/// At this time, logs a Sync State message using Log.State. See _writeSyncState for encoding details.
		/// </summary>
		public static void LogSyncState(this IDatabaseConnection connection, TableType table, ServerIdentifier server_id)
		{
			var server = connection.Wrapper.Get<ServerService>().GetById(server_id);
			if (server != null)
				Log.State("Sync State: " + _writeSyncState(connection, table, server));
			else
				Log.Warning(String.Format("Sync State cannot be logged because server_id {0} was not found.", server_id));
		}

		/// <summary>
		/// Writes stime, id's of stime, and other Zend necessary metadata to a JSON string which can be logged.
		/// </summary>
		static string _writeSyncState(IDatabaseConnection connection, TableType table, Server server)
		{
			// server is dereferenced unconditionally below, so a null server still fails later.
			var server_id = server?.ServerId ?? ServerIdentifier.None;

			var (module_name, service_name) = Tables.GetZendInfo(table.ModelType);
			UnixTimestamp latest_stime = default(UnixTimestamp), latest_stime_deleted = default(UnixTimestamp);
			string latest_ids = null, latest_ids_deleted = null;
			// The four reads run under DatabaseLock so that they see the same cache state.
			DatabaseLock.WaitForInvoke(() =>
			{
				latest_stime = CachedLatestSyncTime(connection, table, server_id);
				latest_stime_deleted = CachedLatestSyncTimeDeleted(connection, table, server_id);
				latest_ids = CachedLatestIds(connection, table, server_id);
				latest_ids_deleted = CachedLatestIdsDeleted(connection, table, server_id);
			});

			// The value is 1 for servers with a parent and 0 for top-level servers.
			int skip_zero_tenant_rows = server.ParentServerId == ServerIdentifier.None ? 0 : 1;

			StringWriter stringWriter = new StringWriter();
			using (JsonWriter writer = new JsonTextWriter(stringWriter))
			{
				writer.WriteStartObject();
				writer.WritePropertyName("log_time");
				writer.WriteValue(UnixTimestamp.Now.UnixTimeSeconds);
				writer.WritePropertyName("tenant_id");
				writer.WriteValue(server.TenantId);
				writer.WritePropertyName("server_id");
				writer.WriteValue(server.ServerId);
				writer.WritePropertyName("module_name");
				writer.WriteValue(module_name);
				writer.WritePropertyName("service_name");
				writer.WriteValue(service_name);
				writer.WritePropertyName("table_name");
				writer.WriteValue(table.TableName);
				writer.WritePropertyName("latest_stime");
				writer.WriteValue(latest_stime.UnixTimeSeconds);
				writer.WritePropertyName("latest_ids");
				writer.WriteValue(latest_ids);
				writer.WritePropertyName("latest_stime_deleted");
				writer.WriteValue(latest_stime_deleted.UnixTimeSeconds);
				writer.WritePropertyName("latest_ids_deleted");
				writer.WriteValue(latest_ids_deleted);
				writer.WritePropertyName("skip_zero_tenant_rows");
				writer.WriteValue(skip_zero_tenant_rows);
				writer.WriteEndObject();
			}
			return stringWriter.ToString();
		}
	}
}
