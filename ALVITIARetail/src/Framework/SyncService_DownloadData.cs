/*
 * Downloads table rows from a server over one streamed HTTP response and applies them to the local
 * SQLite database. InternalSynchronizeAsync first empties tables listed as dirty, and empties the
 * file and shop_asset tables when their last reset is more than five days old. It then builds a
 * TableInfo for each syncable table from cached sync state and posts them, gzip-compressed, to the
 * download-stream endpoint. _openStream reads framed commands through _readCommand and
 * _processLine, and _processCommand dispatches each one by its key. Table-data, mark-deleted and
 * table-cleanup commands share instance fields, so they must arrive in start, data, stop order.
 * Afterwards the caches of processed tables are refreshed, and success is reported only if the
 * server sent done.
 */
using ALVITIA.Conversion;
using ALVITIA.DatabaseSchema;
using ALVITIA.DatabaseQueries;
using ALVITIA.DisplayText;
using ALVITIA.Forms;
using ALVITIA.Logging;
using ALVITIA.Models;
using ALVITIA.Network.Http;
using ALVITIA.Standard;
using ALVITIA.Standard.Services;
using Newtonsoft.Json;
using SQLite.Net;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using UInt8 = System.Byte;
using UInt32 = System.UInt32;
using Int32 = System.Int32;
using Int64 = System.Int64;
using System.Runtime.CompilerServices;
using System.IO.Compression;

namespace ALVITIA.Framework
{
    public sealed class SyncService_DownloadData : AbstractSyncService
    {
        /// <summary>
        /// Static, so the row-logging level read from settings in the constructor applies to every
        /// instance. Level 1 and higher enables most debug logs, and level 3 and higher also dumps
        /// each command's payload.
        /// </summary>
        public static int DEBUG = 0;

        /// <summary>
        /// Each value is an index into the array built by PrepareLogger, so the order here must
        /// match the order of the stages there.
        /// </summary>
        public enum LoggerIndex
        {
            SyncStatus = 0,
            DownloadRows = 1,
            CleanupRows = 2,
            Finishing = 3
        }

        /// <summary>
        /// Builds the four progress stages in LoggerIndex order, with weights 1, 5, 5 and 1, so
        /// downloading and verifying count five times as much as the first and last stage. Labels
        /// are German when the window's language is "DE" and English otherwise. Each stage
        /// collection gets one child logger, and that child is what _logger returns.
        /// </summary>
        public static ImmutableArray<SyncLogger> PrepareLogger(SyncLoggerCollection logger)
        {
            var wrapper = logger.GetWindowContext().Wrapper;

            return new[]
                   {
                       logger.CreateChildCollection(1.0, wrapper.GetLanguage() == "DE" ? "Status ermitteln" : "Determining state"),
                       logger.CreateChildCollection(5.0, wrapper.GetLanguage() == "DE" ? "Daten herunterladen" : "Download data"),
                       logger.CreateChildCollection(5.0, wrapper.GetLanguage() == "DE" ? "Daten verifizieren" : "Verify data"),
                       logger.CreateChildCollection(1.0, wrapper.GetLanguage() == "DE" ? "Metadaten schreiben" : "Write metadata")
                   }
                   .Select(slc => slc.CreateChild(1.0))
                   .ToImmutableArray();
        }

        #region tables constants

        /// <summary>
        /// Separates a command key from its data, and a bind type from its payload inside a
        /// statement.
        /// </summary>
        private const UInt8 _colon = 0x3a;
        /// <summary>
        /// Separates the SQL text and its bind tokens within one statement of an sql-transaction.
        /// </summary>
        private const UInt8 _unit_separator = 0x1f;
        /// <summary>
        /// Separates statements within one sql-transaction payload.
        /// </summary>
        private const UInt8 _record_separator = 0x1e;
        /// <summary>
        /// Marks the start of each command frame in the stream. Bytes before it are skipped by
        /// _readCommand.
        /// </summary>
        private const UInt8 _group_separator = 0x1d;

        /// <summary>
        /// Key used to re-dispatch decompressed payloads to the plain sql-transaction branch
        /// without allocating on each call.
        /// </summary>
        private static readonly UInt8[] _command_key_sql_transaction = Encoding.ASCII.GetBytes("sql-transaction");

        #endregion

        private readonly ImmutableArray<SyncLogger> _loggers;

        /// <summary>
        /// The logger for the current stage. Setting _logger_index is what moves progress reporting
        /// from one stage to the next.
        /// </summary>
        private SyncLogger _logger => _loggers[(int) _logger_index];

        private LoggerIndex _logger_index = LoggerIndex.SyncStatus;

        private DatabaseConnection _database;

        private readonly IDeviceActivityStateService _serviceDeviceActivities;
        private readonly String[] _table_names;

        /// <summary>
        /// Reused for every command frame. It only grows, in _readCommand, so large frames are not
        /// reallocated each time.
        /// </summary>
        private Byte[] _command_buffer = Array.Empty<Byte>();

        /// <summary>
        /// Set only by the done command. InternalSynchronizeAsync treats a stream that ends without
        /// it as a lost connection.
        /// </summary>
        private bool _received_done_command = false;
        /// <summary>
        /// Static and shared across instances. It starts at 5 bytes and doubles whenever
        /// _readDecompressionStream fills it, so after a large payload it stays large.
        /// </summary>
        private static Byte[] _decompression_stream_buffer = new Byte[5];
        /// <summary>
        /// Holds the server's unique keys during a table cleanup. It is null between
        /// table-cleanup-start and table-cleanup-unique-key-count, and the null is used to detect
        /// commands that arrive out of order.
        /// </summary>
        private List<Int64> _table_cleanup_unique_keys_on_server = new List<Int64>();
        /// <summary>
        /// Decode target for binary2 bind payloads. It is replaced with a larger array when a
        /// payload is longer than it.
        /// </summary>
        private Byte[] _blob_buffer = new Byte[1000];

        private BaseSyncDiagnostics _diag;
        private SyncDownloadTableInsertDiagnostics _diag_table_insert;
        private SyncDownloadTableCleanupDiagnostics _diag_table_cleanup;

        /// <summary>
        /// Accumulated across calls. The stats log divides by these totals after adding 1, so a
        /// zero total never divides by zero.
        /// </summary>
        public Int64 StatsMillisecondsTimeTotal;
        public Int64 StatsMillisecondsTimeSqlInsert;
        public Int64 StatsCountStatements;

        /// <summary>
        /// Resolves the persistent database connection and the activity-state service once, for use
        /// by every command. The table list is all syncable table names for the server in ordinal
        /// order. If table names are requested, the list is cut down to those names that are also
        /// syncable; names that are not syncable are dropped silently.
        /// </summary>
        public SyncService_DownloadData(IWindowContext window_context,
                                        Server server,
                                        SyncProcessCancellation cancellation,
                                        ImmutableArray<SyncLogger> loggers,
                                        params String[] requestedTableNames)
            : base(window_context, server, cancellation)
        {
            _loggers = loggers;
            _database = Database.Of(_wrapper).GetPersistentConnection();
            _serviceDeviceActivities = _wrapper.HandleDeviceActivities();

            _table_names = Tables.GetTableDefinitionsSyncable(_wrapper, server).Select(d => d.TableName)
                                                                               .OrderBy(n => n)
                                                                               .ToArray();

            if (requestedTableNames.Length != 0)
            {
                _table_names = _table_names.Intersect(requestedTableNames)
                                           .OrderBy(n => n)
                                           .ToArray();
            }

            // Creates the setting with 0, meaning logging off, when it is missing. The setting is
            // stored locally and kept per device.
            DEBUG = (int) _wrapper.Settings().GetOrEnsureExists("log.sync.download.rows.enabled", () => 0, new SettingsStorageParameters
            {
                Priority = SettingsPriority.Low,
                Storage = SettingsStorage.Local,
                Differentiated = new[] { DifferentiatedParameters.Device }
            });
        }

        /// <summary>
        /// Runs the whole download: local resets, TableInfo collection, streaming, and metadata
        /// refresh. Connectivity loss is returned both before streaming, when the ping service
        /// reports offline, and after streaming, when no done command arrived. Note that a stream
        /// that ends early still commits every transaction already applied and still refreshes
        /// caches for the tables it touched.
        /// </summary>
        protected override async Task<SyncServiceResult> InternalSynchronizeAsync(BaseSyncDiagnostics diag)
        {
            Log.Debug("aaaa 1");
            _logger_index = LoggerIndex.SyncStatus;
            _diag = diag;

            var perf_total = Stopwatch.StartNew();

            Log.Debug("aaaa 2");

            {
                // The setting holds a comma-separated list of table names, and RemoveEmptyEntries
                // drops empty parts such as the one from an empty setting.
                var tables_which_are_dirty = ((String) _wrapper.Settings().Get(FrameworkSettings.DatabaseDirtyTables)).Split(',', StringSplitOptions.RemoveEmptyEntries);

                if (tables_which_are_dirty.Length != 0)
                {
                    if (DEBUG >= 1)
                        Log.Information("[Migration] Truncate tables before sync: {0}", tables_which_are_dirty.ToJson());

                    foreach (var table_name in tables_which_are_dirty)
                    {
                        // Names without a known model type are skipped, so only known tables are
                        // emptied. The setting is cleared below either way.
                        if (Tables.GetModelType(table_name) != null)
                        {
                            _database.Execute($"DELETE FROM {table_name} WHERE 1");

                            // Reset then update so the cached sync state matches the now empty
                            // table. This makes the next TableInfo ask the server for all rows
                            // again.
                            TableCacheService.ResetCache(_database, table_name);
                            TableCacheService.UpdateCache(_database, table_name);
                        }
                    }

                    _wrapper.Settings().Set(FrameworkSettings.DatabaseDirtyTables, String.Empty);
                }
            }

            Log.Debug("aaaa 3");

            // 5 * 24 * 60 * 60 is 432000 seconds, which is five days. For example, a last reset at
            // time 1000000 is redone once the current time passes 1432000.
            if ((long) _wrapper.Settings().Get(FrameworkSettings.DatabaseLastTableResetFile) < UnixTimestamp.Now.UnixTimeSeconds - 5 * 24 * 60 * 60)
            {
                foreach (var table_name in new[] { "file", "shop_asset" })
                {
                    _database.Execute($"DELETE FROM {table_name} WHERE 1");

                    TableCacheService.ResetCache(_database, table_name);
                    TableCacheService.UpdateCache(_database, table_name);
                }

                _wrapper.Settings().Set(FrameworkSettings.DatabaseLastTableResetFile, UnixTimestamp.Now.UnixTimeSeconds);
            }

            Log.Debug("aaaa 4");

            if (_table_names.Length != 0)
            {
                var table_infos = new List<TableInfo>();

                // Runs under the database lock because TableInfo reads and writes the table cache.
                // Tables whose model type cannot be resolved get no TableInfo and are not
                // requested.
                DatabaseLock.WaitForInvoke(delegate
                {
                    foreach (var table_name in _table_names)
                    {
                        var model_type = Tables.GetModelType(table_name);

                        if (model_type != null)
                        {
                            var table_info = new TableInfo(_wrapper, _database, _server, model_type);

                            if (DEBUG >= 1)
                                Log.Debug("   Table: " + table_name + ", latest stime: " + table_info.latest_stime.FormatInternational(false) + ", latest ids: " + table_info.latest_ids + ", latest stime (deleted): " + table_info.latest_stime_deleted.FormatInternational(false) + ", latest ids (deleted): " + table_info.latest_ids_deleted);

                            table_infos.Add(table_info);
                        }
                    }
                });

                if (!_wrapper.Get<PingService>().IsOnlineProbably())
                    return new SyncServiceResult(SyncDetailedStatus.ConnectivityLost, NetworkStatus.ConnectionLost, "#lost connection during sync.");

                Log.Debug("aaaa 5");
                // Cleared before each stream so the metadata loop below only refreshes tables
                // named by table-data-start in this run.
                _processed_table_names.Clear();
                _received_done_command = false;
                // Sorting by RandomValue, which is assigned once per TableInfo, sends the tables
                // in a random order on each run.
                _openStream(table_infos.OrderBy(ti => ti.RandomValue).ToArray());

                // Logged here, but the failure result is returned only after the metadata loop, so
                // caches of partly downloaded tables are still updated.
                if (!_received_done_command)
                    Log.Fatal($"Download of rows did not finish. \n\ncount of executed commands: {_count_executed_commands} ({_count_read_bytes} bytes)");

                Log.Debug("aaaa 6");

                // Finishes whichever stage was last active before switching progress reporting to
                // the Finishing stage.
                _logger.Finish();
                _logger_index = LoggerIndex.Finishing;

                for (int i = 0; i < table_infos.Count; i++)
                {
                    var table_info = table_infos[i];

                    _logger.PushMessage($"Update metadata ({i} of {table_infos.Count})");
                    _logger.PushProgress(i, table_infos.Count);

                    var table_name = table_info.Table.TableName;

                    // Only tables that received table-data-start during this stream get their
                    // cache refreshed for this server.
                    if (_processed_table_names.Contains(table_name))
                        TableCacheService.UpdateCache(_database, table_name, _server.ServerId);
                }

                Log.Debug("aaaa 7");

                if (!_received_done_command)
                    return new SyncServiceResult(SyncDetailedStatus.ConnectivityLost, NetworkStatus.ConnectionLost, "Download of rows did not finish, assume connection was lost.");

                Log.Debug("aaaa 8");
            }

            Log.Debug("aaaa 9");
            perf_total.Stop();

            // Percent shares use integer division. For example, 500 ms of insert time in 2000 ms
            // total gives 100 * 500 / 2001 = 24 %.
            StatsMillisecondsTimeTotal += perf_total.ElapsedMilliseconds;
            Log.Information("Stats (sync download rows):\n  total time:\n" +
                            $"    total: {StatsMillisecondsTimeTotal / 1000} sec\n" +
                            $"    sql insert: {StatsMillisecondsTimeSqlInsert / 1000} sec ({100 * StatsMillisecondsTimeSqlInsert / (StatsMillisecondsTimeTotal + 1)} %)\n" +
                            $"  total statements: {StatsCountStatements}\n" +
                            $"  time per row: {StatsMillisecondsTimeTotal / (StatsCountStatements + 1)} milliseconds\n" +
                            $"  total bytes: {_count_read_bytes}\n");

            // The last-download timestamp moves forward only when at least one SQL statement was
            // executed in this or an earlier run of this instance.
            if (StatsCountStatements != 0)
                _wrapper.Settings().Set(FrameworkSettings.SyncTimestampLastDownloadRows, UnixTimestamp.Now.UnixTimeSeconds);

            return new SyncServiceResult(SyncDetailedStatus.Success, NetworkStatus.Success, null);
        }

        #region download

        private int _count_executed_commands = 0;
        private Int64 _count_read_bytes = 0;

        /// <summary>
        /// Posts the table list and consumes the response as a pipe, handling each command as soon
        /// as its frame is complete rather than after the whole body arrives. The
        /// RequestingResponse state is dropped after the first command has been read. Every token
        /// added here is also removed in finally, so activity states do not stay set if reading
        /// throws.
        /// </summary>
        private void _openStream(TableInfo[] table_infos)
        {
            _logger.PushMessage("Open download stream...");

            _count_executed_commands = 0;
            _count_read_bytes = 0;

            var list_tokens = new List<DeviceActivityStateToken>();

            try
            {
                var token_outer = _serviceDeviceActivities.AddActivityState(DeviceActivityState.RequestingResponse);
                list_tokens.Add(token_outer);

                var request = ZendHelper.BuildRequest(_wrapper, _server, "app", "api", "download-stream", compress_request: false, compress_response: false, extend_timeout: false);
                request.TotalTimeoutMilliseconds = 0;

                if (DEBUG >= 1)
                    Log.Debug($"download request: {request}");

                // Asks the server for the binary framing that _readCommand parses.
                request.AddParam("use_binary_commands", "1");

                // The table list is sent as UTF-8 JSON, gzip-compressed and then base64-encoded
                // into a single request parameter.
                var json = _toJson(table_infos);
                Log.Debug($"length: {json.Length}");

                using (var memory = new MemoryStream(Encoding.UTF8.GetBytes(json)))
                using (var result_memory = new MemoryStream())
                {
                    // Disposing the gzip stream flushes its trailer into result_memory, so ToArray
                    // must run after this block and not inside it.
                    using (var compress = new ALVITIA.Zlib.GZipStream(result_memory, ALVITIA.Zlib.CompressionMode.Compress))
                    {
                        memory.CopyTo(compress);
                    }

                    var deflated = result_memory.ToArray();

                    request.AddParam("tables_gzip_base64", Convert.ToBase64String(deflated));
                }

                var preliminary_response = request.PostNonBlocking();

                var token_inner = _serviceDeviceActivities.AddActivityState(DeviceActivityState.ReceivingResponse);
                list_tokens.Add(token_inner);

                var pipe = preliminary_response.ReadAsPipe();
                bool has_more_commands;

                // Runs until _readCommand reports end of stream or a short frame. Commands are
                // applied in the order they arrive.
                do
                {
                    has_more_commands = _readCommand(pipe);

                    if (token_outer != default(DeviceActivityStateToken))
                    {
                        _serviceDeviceActivities.RemoveActivityState(token_outer);
                        token_outer = default(DeviceActivityStateToken);
                    }
                }
                while (has_more_commands);

                // Waits for the response to complete before the ReceivingResponse state is
                // removed.
                using (preliminary_response.Wait())
                {
                    _serviceDeviceActivities.RemoveActivityState(token_inner);
                }
            }
            finally
            {
                foreach (var token in list_tokens)
                    _serviceDeviceActivities.RemoveActivityState(token);
            }
        }

        /// <summary>
        /// Parses one frame: skip bytes until the 0x1d marker, then read exactly ten ASCII digits
        /// as the payload length, then read that many payload bytes. For example, the digits
        /// 0000000042 give a length of 42. Returns false as soon as the pipe reports end of data
        /// (-1) or delivers fewer payload bytes than announced, and this ends the read loop in
        /// _openStream.
        /// </summary>
        private bool _readCommand(IReadOnlyPipe pipe)
        {
            var command_key_byte = pipe.ReadByteBlocking();

            if (command_key_byte == -1)
                return false;

            var skipped_bytes = 0;

            // Data between frames is discarded, and the number of skipped bytes is logged.
            while (command_key_byte != _group_separator)
            {
                command_key_byte = pipe.ReadByteBlocking();
                skipped_bytes++;

                if (command_key_byte == -1)
                    return false;
            }

            _count_read_bytes += 1 + skipped_bytes;

            if (skipped_bytes != 0)
                Log.Debug($"We had to skip {skipped_bytes} bytes to get to the next command.");

            Int32 length_of_command = 0;

            for (Int32 i = 0; i < 10; i++)
            {
                var c = pipe.ReadByteBlocking();

                if (c == -1)
                    return false;

                // Non-digit bytes are not rejected. Each one adds its offset from '0' into the
                // value.
                length_of_command = length_of_command * 10 + (c - '0');
            }

            _count_read_bytes += 10;

            if (DEBUG >= 1)
                Log.Debug($"length_of_command = {length_of_command}");

            // Limits the length to the range 0 to 20000000, so a bad header cannot request an
            // unbounded buffer.
            length_of_command = length_of_command.Clamp(0, 20000000);

            if (_command_buffer.Length < length_of_command)
            {
                // Allocates twice the needed size so that slightly larger frames later can reuse
                // the buffer. The old contents are not kept.
                _command_buffer = new byte[length_of_command * 2];
            }

            var read = _readBuffer(pipe, _command_buffer, length_of_command);
            _count_read_bytes += length_of_command;

            if (!read)
                return false;

            // Only the first length_of_command bytes are valid, because the buffer can be larger
            // than the frame.
            _processLine(_command_buffer.AsMemory().Slice(0, length_of_command));

            return read;
        }

        /// <summary>
        /// Static and reused across commands and instances to time each command's handling.
        /// </summary>
        private static Stopwatch _stopwatch_command = null;

        /// <summary>
        /// Splits a frame at its first colon into a command key and data; frames without a colon
        /// are ignored. The time spent, including SQL execution, is added to
        /// StatsMillisecondsTimeSqlInsert. Nested re-dispatch from a compressed command goes
        /// straight to _processCommand, so each frame is timed once.
        /// </summary>
        private void _processLine(in ReadOnlyMemory<byte> line)
        {
            if (_stopwatch_command == null)
                _stopwatch_command = Stopwatch.StartNew();
            else
                _stopwatch_command.Restart();

            var at = line.Span.IndexOf(_colon);

            if (at != -1)
            {
                _processCommand(line.Slice(0, at).Span, line.Slice(at + 1));
            }

            _stopwatch_command.Stop();

            StatsMillisecondsTimeSqlInsert += _stopwatch_command.ElapsedMilliseconds;
        }

        /// <summary>
        /// Compares bytes with characters one by one. This matches only when both sides are ASCII,
        /// which holds for every key compared here.
        /// </summary>
        private static bool _equals(ReadOnlySpan<byte> span, string s)
        {
            if (span.Length != s.Length)
                return false;

            for (int i = 0; i < span.Length; i++)
            {
                if (span[i] != s[i])
                    return false;
            }

            return true;
        }

        private void _logCommand(ReadOnlySpan<byte> command, ReadOnlySpan<byte> data)
        {
            if (DEBUG >= 1)
                Log.Debug("command: {0}, data: {1}", Encoding.UTF8.GetString(command.ToArray()), Encoding.UTF8.GetString(data.ToArray()));
        }

        private static string _fromAscii(ReadOnlySpan<byte> span)
        {
            return Encoding.ASCII.GetString(span.ToArray());
        }

        private static string _fromUtf8(ReadOnlySpan<byte> span)
        {
            return Encoding.UTF8.GetString(span.ToArray());
        }

        /// <summary>
        /// Dispatches one command by its key. Compressed sql-transaction variants are inflated and
        /// then handled again as sql-transaction. The table-data, mark-deleted and table-cleanup
        /// commands build up state in instance fields between their start and stop commands.
        /// Unknown keys are only logged.
        /// </summary>
        private unsafe void _processCommand(ReadOnlySpan<byte> command, ReadOnlyMemory<byte> data)
        {
            _count_executed_commands++;

            if (DEBUG >= 3)
                Log.Debug(new String(data.ToArray().Select(b => Char.IsLetterOrDigit((char)b) ? (char)b : '.').ToArray()));

            if (_equals(command, "sql-transaction-deflate"))
            {
                var data_span = data.Span;

                // The span is pinned so UnmanagedMemoryStream can read the payload in place. The
                // pin lasts until the nested sql-transaction has finished with the inflated bytes.
                fixed (byte* pointer = data_span)
                using (var memory = new UnmanagedMemoryStream(pointer, data.Length))
                using (var stream = new DeflateStream(memory, CompressionMode.Decompress))
                {
                    // The returned buffer is the shared static decompression buffer, so only the
                    // first length bytes belong to this payload.
                    var result = _readDecompressionStream(stream);
                    var buffer = result.Item1;
                    var length = result.Item2;

                    _processCommand(_command_key_sql_transaction, buffer.AsMemory().Slice(0, length));
                }
            }
            else if (_equals(command, "sql-transaction-gzip"))
            {
                var data_span = data.Span;

                fixed (byte* pointer = data_span)
                using (var memory = new UnmanagedMemoryStream(pointer, data.Length))
                using (var stream = new GZipStream(memory, CompressionMode.Decompress))
                {
                    var result = _readDecompressionStream(stream);
                    var buffer = result.Item1;
                    var length = result.Item2;

                    _processCommand(_command_key_sql_transaction, buffer.AsMemory().Slice(0, length));
                }
            }
            else if (_equals(command, "sql-transaction"))
            {
                // Each payload runs as one transaction under the database lock. Any exception from
                // any statement rolls back the whole batch and is rethrown, which ends the
                // download. Otherwise the finally block commits.
                var token_base = _serviceDeviceActivities.AddActivityState(DeviceActivityState.DatabaseOperation);

                DatabaseLock.WaitForInvoke(delegate
                {
                    var transaction = _database.UseTransaction();
                    var rolled_back = false;
                    try
                    {
                        // Empty statements, for example from a trailing 0x1e separator, are
                        // skipped and not counted.
                        foreach (var statement in data.Span.Split(_record_separator))
                        {
                            if (statement.Length != 0)
                            {
                                StatsCountStatements++;

                                try
                                {
                                    var sql_command = _database.CreateZeroCopyCommand();
                                    var stmt = (global::SQLite.Net.Interop.IDbStatement) null;
                                    var sql = default(ReadOnlySpan<byte>);

                                    // The first token is the SQL text and is prepared once. Each
                                    // later token is type:payload and binds the next parameter in
                                    // order. For example, string:abc binds text, ulong:42 binds an
                                    // unsigned integer, binary2 binds decoded bytes, and any other
                                    // type binds NULL. Tokens without a colon bind nothing, which
                                    // shifts the following values to earlier parameters.
                                    foreach (var token in statement.Split(_unit_separator))
                                    {
                                        if (sql == default)
                                        {
                                            sql = token;
                                            stmt = sql_command.Prepare(sql);
                                            continue;
                                        }

                                        var colon_at = token.IndexOf(_colon);

                                        if (colon_at == -1)
                                            continue;

                                        var type_name = token.Slice(0, colon_at);
                                        var payload = token.Slice(colon_at + 1);

                                        if (_equals(type_name, "string"))
                                            sql_command.BindText(stmt, ref payload);
                                        else if (_equals(type_name, "ulong"))
                                            sql_command.BindUnsignedLong(stmt, payload.ToLongUnsigned());
                                        else if (_equals(type_name, "binary2"))
                                        {
                                            // Grows the blob buffer to at least the encoded
                                            // length. ToBinaryArray decodes into that buffer.
                                            if (_blob_buffer.Length < payload.Length)
                                            {
                                                _blob_buffer = new Byte[payload.Length];
                                            }

                                            var blob = payload.ToBinaryArray(_blob_buffer);
                                            sql_command.BindBlob(stmt, ref blob);
                                        }
                                        else
                                            sql_command.BindNull(stmt);
                                    }

                                    sql_command.ExecuteNonQuery(stmt);
                                }
                                catch (Exception ex) when (_database.HandleException(ex))
                                {
                                    throw;
                                }
                                catch (DatabaseBaseException ex)
                                {
                                    // Logs the failing statement with its bind tokens before
                                    // rethrowing to trigger the rollback.
                                    Log.Fatal($"sql exception: {Encoding.ASCII.GetString(statement.ToArray())}: {ex}");
                                    throw;
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        rolled_back = true;
                        transaction.Rollback();
                        throw;
                    }
                    finally
                    {
                        if (!rolled_back)
                            transaction.Commit();
                    }
                });

                _serviceDeviceActivities.RemoveActivityState(token_base);
            }
            else if (_equals(command, "done"))
            {
                _logCommand(command, data.Span);
                // Only this flag separates a complete download from a truncated stream.
                _received_done_command = true;
            }
            else if (_equals(command, "delete-database"))
            {
                BlockedHelper.DeleteDatabase(_wrapper);
            }
            else if (_equals(command, "delete-files"))
            {
                BlockedHelper.DeleteFiles(_wrapper);
            }
            else if (_equals(command, "reset-config"))
            {
                BlockedHelper.DeleteConfig(_wrapper);
            }
            else if (_equals(command, "exit-app"))
            {
                // Ends the process at once with exit code 0. Nothing after this command is
                // processed.
                Environment.Exit(0);
            }
            else if (_equals(command, "table-data-start"))
            {
                _logCommand(command, data.Span);

                // Row data for a table starts. The name is kept for table-data-stop, mark-deleted
                // deletes and cleanup diagnostics, and is recorded for the cache refresh in
                // InternalSynchronizeAsync.
                _logger_index = LoggerIndex.DownloadRows;

                _current_table_name = _fromAscii(data.Span);

                _processed_table_names.Add(_current_table_name);

                _diag.AddChild(out _diag_table_insert);
                _diag_table_insert.TableName = _current_table_name;
                _diag_table_insert.StartNetTime();
            }
            else if (_equals(command, "sync-state"))
            {
                _logCommand(command, data.Span);
                // The data text is logged as is, then the first stage is finished and reporting
                // moves to the download stage.
                Log.RemoveLater(_fromAscii(data.Span));

                _logger.Finish();
                _logger_index = LoggerIndex.DownloadRows;
            }
            else if (_equals(command, "progress-title"))
            {
                var title = _fromAscii(data.Span);
                _logger.PushMessage(title);
                // Kept so that later progress commands can append their counts to this title.
                _progress_title = title;
            }
            else if (_equals(command, "mark-deleted"))
            {
                // Expects exactly id,stime. Parts that are not numbers become 0 through ToLong(0).
                var splits = _fromAscii(data.Span).Split(',', StringSplitOptions.None);

                if (splits.Length == 2)
                {
                    var id = splits[0].ToLong(0);
                    var stime = splits[1].ToLong(0);

                    // Ids are only collected here. The rows are deleted when table-data-stop
                    // arrives.
                    _ids_deleted_in_table.Add(id);

                    if (DEBUG >= 1)
                        Log.RemoveLater($"mark deleted: {id}, {stime}");

                    // Tracks the newest deletion time and every id deleted at that time. For
                    // example, (5,100), (7,120), (9,120) leaves time 120 with ids [7, 9]. A time
                    // of 0 never replaces the initial 0.
                    if (stime > _most_recent_deleted.time)
                    {
                        _most_recent_deleted.time = stime;
                        _most_recent_deleted.list.Clear();
                        _most_recent_deleted.list.Add(id);
                    }
                    else if (stime == _most_recent_deleted.time)
                    {
                        _most_recent_deleted.list.Add(id);
                    }
                }
                else
                {
                    Log.Fatal("invalid format for mark-deleted: " + _fromAscii(data.Span));
                }
            }
            else if (_equals(command, "table-data-stop"))
            {
                _logCommand(command, data.Span);

                // Ends the insert timing and then applies what arrived for the table: collected
                // deletions, cache deletion marks, duplicate and expiry cleanup, and removal of
                // local queue rows.
                _diag_table_insert.StopNetTime();

                _diag.AddChild(out SyncDownloadTableDeleteDiagnostics diag_delete);
                diag_delete.TableName = _current_table_name;
                diag_delete.StartNetTime();

                var token = _serviceDeviceActivities.AddActivityState(DeviceActivityState.DatabaseOperation);
                var token_inner = _serviceDeviceActivities.AddActivityState(DeviceActivityState.DatabaseWriteMaybe);

                try
                {
                    // Copied and cleared first, so the next table starts with an empty list even
                    // if a later step throws.
                    var ids_deleted_in_table = _ids_deleted_in_table.ToImmutableArray();
                    _ids_deleted_in_table.Clear();

                    if (ids_deleted_in_table.Length != 0)
                    {
                        const int batch_size = 100;

                        for (int j = 0; j < ids_deleted_in_table.Length; j += 98)
                        {
                            var query = new StringBuilder(100 + Math.Min(ids_deleted_in_table.Length, batch_size) * 8);

                            // Only rows of this server are deleted. The table name comes from
                            // table-data-start, and the ids are numbers written into the SQL text.
                            query.Append("DELETE FROM " + _current_table_name + " WHERE LIKELY(server_id = " + (int) _server.ServerId + ") AND id IN (");

                            int i = 0;

                            for (int k = j; k < j + batch_size && k < ids_deleted_in_table.Length; k++)
                            {
                                var deleted_id = ids_deleted_in_table[k];

                                if (i > 0)
                                    query.Append(", ");

                                query.Append(deleted_id);
                                i++;
                            }

                            query.Append(")");

                            // A batch with no ids is not executed.
                            if (i > 0)
                            {
                                var sql = query.ToString();
                                _database.Execute(sql);
                            }
                        }
                    }

                    // A time of 0 means no mark-deleted with a positive time arrived for this
                    // table, so the cache is not touched. The state is reset afterwards for the
                    // next table.
                    if (_most_recent_deleted.time != 0)
                    {
                        TableCacheService.MarkDeleted(_database, _current_table_name, _server.ServerId, UnixTimestamp.FromUnixTimeSeconds(_most_recent_deleted.time), _most_recent_deleted.list.ToImmutableArray());

                        _most_recent_deleted.time = 0;
                        _most_recent_deleted.list.Clear();
                    }

                    diag_delete.StopNetTime();

                    SyncDownloadTableStateDiagnostics diag_state;
                    _diag.AddChild(out diag_state);
                    diag_state.TableName = _current_table_name;
                    diag_state.StartNetTime();

                    // From here on the table name is taken from this command's own data rather
                    // than from table-data-start.
                    DatabaseLock.WaitForInvoke(delegate
                    {
                        var table_name = _fromAscii(data.Span);

                        try
                        {
                            var count_before = _database.ExecuteScalar<String>($"SELECT COUNT(*) FROM \"{table_name}\"");

                            if (DEBUG >= 1)
                                Log.Debug("count of rows in table (before deleting local queue rows): {0}", count_before);
                        }
                        catch (Exception ex)
                        {
                            Log.Error("111 {0}", ex);
                        }

                        // Keeps one row per unique_key, the one with the highest rowid, and
                        // deletes the other copies.
                        _database.Execute("DELETE FROM \"" + table_name + "\" WHERE rowid NOT IN ( SELECT MAX(rowid) FROM " + table_name + " GROUP BY unique_key )");
                        // Deletes rows whose nonzero etime is earlier than now. Rows with etime 0
                        // are kept.
                        _database.Execute("DELETE FROM \"" + table_name + "\" WHERE etime <> 0 AND etime < " + UnixTimestamp.Now.UnixTimeSeconds);

                        TableCacheService.UpdateCache(_database, table_name, _server.ServerId);

                        if (DEBUG >= 1)
                            Log.Debug("delete local queue rows now: {0}", table_name);

                        try
                        {
                            // Rows with ids above OFFSET_QUEUE_ID_TRANSLATE for this server are
                            // deleted after the download. Failures are logged only at debug level
                            // and do not stop the sync.
                            var count_queue = _database.ExecuteScalar<String>($"SELECT COUNT(*) FROM \"{table_name}\" WHERE id > ? AND server_id = ?", Model.OFFSET_QUEUE_ID_TRANSLATE, _server.ServerId);

                            if (DEBUG >= 1)
                                Log.Debug("count of local queue rows: {0}", count_queue);

                            _database.Execute("DELETE FROM \"" + table_name + "\" WHERE id > ? AND server_id = ?", Model.OFFSET_QUEUE_ID_TRANSLATE, _server.ServerId);
                        }
                        catch (Exception ex)
                        {
                            if (DEBUG >= 1)
                                Log.Error("Delete local queue rows failed! {0}", ex);
                        }

                        if (DEBUG >= 1)
                            Log.Debug("delete local queue rows is done: {0}", table_name);

                        try
                        {
                            var count_after = _database.ExecuteScalar<String>($"SELECT COUNT(*) FROM \"{table_name}\" ");

                            if (DEBUG >= 1)
                                Log.Debug("count of rows in table (after deleting local queue rows): {0}", count_after);
                        }
                        catch (Exception ex)
                        {
                            Log.Error("222 {0}", ex);
                        }
                    });

                    diag_state.StopNetTime();
                }
                finally
                {
                    _serviceDeviceActivities.RemoveActivityState(token);
                    _serviceDeviceActivities.RemoveActivityState(token_inner);
                }
            }
            else if (_equals(command, "progress"))
            {
                // Expects achieved:total, for example 3:10. Missing or non-numeric parts become 0,
                // and data without a colon is ignored.
                var fraction = _fromAscii(data.Span).Split(':', StringSplitOptions.None);

                if (fraction.Length >= 2)
                {
                    var achieved = fraction[0].ToInteger(0);
                    var total = fraction[1].ToInteger(0);

                    // PushProgressIfHigher is used so that a lower value from the server does not
                    // move progress back.
                    _logger.PushProgressIfHigher(achieved, total);
                    _logger.PushMessage($"{_progress_title} ({achieved} of {total})");
                }
            }
            else if (_equals(command, "table-cleanup-start"))
            {
                _logCommand(command, data.Span);

                _logger_index = LoggerIndex.CleanupRows;

                // Null until table-cleanup-unique-key-count allocates the list. The unique-keys
                // and stop commands check for null to detect a wrong order.
                _table_cleanup_unique_keys_on_server = null;
                _table_cleanup_unique_keys_on_server_count = 0;

                _diag.AddChild(out _diag_table_cleanup);
                _diag_table_cleanup.TableName = _current_table_name;
                _diag_table_cleanup.StartNetTime();
            }
            else if (_equals(command, "table-cleanup-stop"))
            {
                // Without a key list there is nothing to compare against, so the cleanup is
                // skipped for this table and only logged.
                if (_table_cleanup_unique_keys_on_server == null)
                {
                    Log.Fatal("Wrong command order: cannot stop table cleanup before allocating array size!");
                    return;
                }

                _logCommand(command, data.Span);

                DatabaseLock.WaitForInvoke(delegate
                {
                    var table_name = _fromAscii(data.Span);

                    if (DEBUG >= 1)
                        Log.Debug("cleanup: selecting all unique_ids of " + table_name);

                    try
                    {
                        // Collects local unique keys of this server's rows with ids between 0 and
                        // OFFSET_QUEUE_ID_TRANSLATE, excluding both. GROUP_CONCAT returns null for
                        // no rows, which becomes an empty string.
                        var unique_keys_concat = _database.ExecuteScalar<String>($"SELECT GROUP_CONCAT(unique_key) FROM \"{table_name}\" WHERE id < ? AND id <> 0 AND server_id = ?", Model.OFFSET_QUEUE_ID_TRANSLATE, _server.ServerId) ?? String.Empty;

                        var unique_keys_in_sqlite = new List<Int64>(_table_cleanup_unique_keys_on_server_count);
                        unique_keys_concat.FastConvertToLongsAndAddToList(unique_keys_in_sqlite);

                        if (DEBUG >= 1)
                            Log.Debug("cleanup: selected all unique_ids of " + table_name);

                        var count_in_sqlite = unique_keys_in_sqlite.Count;
                        var count_on_server = _table_cleanup_unique_keys_on_server.Count;

                        if (DEBUG >= 1)
                            Log.Debug($"cleanup: count in sqlite: {count_in_sqlite}, count on server: {count_on_server}, expected count on server: {_table_cleanup_unique_keys_on_server_count}");

                        // A local key is treated as vanished when the server list does not contain
                        // it. BinarySearch returns correct answers only when the server sent its
                        // keys in ascending order.
                        var vanished_keys = unique_keys_in_sqlite.Where(key => _table_cleanup_unique_keys_on_server.BinarySearch(key) < 0).ToImmutableArray();
                        var count_diff = vanished_keys.Length;

                        if (DEBUG >= 1)
                            Log.Debug($"cleanup: difference: {count_diff}");

                        if (count_diff > 0)
                        {
                            // Rows are deleted only when the number of received keys matches the
                            // announced count, so a partly received key list never deletes local
                            // rows. Keys are logged as the key divided by 100, rounded down.
                            if (_table_cleanup_unique_keys_on_server_count != count_on_server)
                            {
                                Log.Fatal(String.Format("Cannot clean up, count on server is inconsistent: {0} vs {1}, even though the following rows of table {2} on server {3} vanished without being marked as is_deleted = 1 (count on server: {4}, count in sqlite: {5}, count diff: {6}): {7}",
                                                        count_on_server, _table_cleanup_unique_keys_on_server_count, table_name, _server.DisplayName, count_on_server, count_in_sqlite, count_diff,
                                                        vanished_keys.Select(key => (int) Math.Floor(key / 100d)).Join(", ")));
                            }
                            else
                            {
                                Log.Fatal(String.Format("The following rows of table {0} on server {1} vanished without being marked as is_deleted = 1 (count on server: {2}, count in sqlite: {3}, count diff: {4}): {5}",
                                                        table_name, _server.DisplayName, count_on_server, count_in_sqlite, count_diff,
                                                        vanished_keys.Select(key => (int) Math.Floor(key / 100d)).Join(", ")));

                                foreach (var unique_key in vanished_keys)
                                {
                                    // Each vanished key is deleted with its own statement, and the
                                    // cache is updated once afterwards.
                                    _database.Execute("DELETE FROM \"" + table_name + "\" WHERE unique_key = " + unique_key);
                                }

                                TableCacheService.UpdateCache(_database, table_name);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error($"cleanup: selecting all unique_ids of {table_name} failed! {ex}");
                    }
                });

                // Reset so that a stray unique-keys or stop command for another table is rejected
                // until a new count arrives.
                _table_cleanup_unique_keys_on_server = null;
                _table_cleanup_unique_keys_on_server_count = 0;

                _diag_table_cleanup.StopNetTime();
            }
            else if (_equals(command, "table-cleanup-unique-key-count"))
            {
                _logCommand(command, data.Span);
                // Non-numeric data gives a count of 0. The count is also used as the initial
                // capacity of both key lists.
                _table_cleanup_unique_keys_on_server_count = _fromAscii(data.Span).ToInteger(0);
                _table_cleanup_unique_keys_on_server = new List<Int64>(_table_cleanup_unique_keys_on_server_count);
            }
            else if (_equals(command, "table-cleanup-unique-keys"))
            {
                if (_table_cleanup_unique_keys_on_server == null)
                {
                    Log.Fatal("Wrong command order: cannot send unique keys before allocating array size!");
                    return;
                }

                // Keys may arrive over several commands and are appended in order.
                data.Span.FastConvertToLongsAndAddToList(_table_cleanup_unique_keys_on_server);
            }
            else if (_equals(command, "ignore"))
            {
                // do nothing
            }
            else
            {
                _logCommand(command, data.Span);
            }
        }

        #endregion

        #region sync1

        /// <summary>
        /// Reads the buffer in one blocking call. Returns true only when exactly length_to_read
        /// bytes arrived, so a stream that ends early counts as a failed read.
        /// </summary>
        private static bool _readBuffer(IReadOnlyPipe pipe, Byte[] buffer, Int32 length_to_read)
        {
            pipe.ReadBytesBlocking(buffer, length_to_read, out var count_read, out _);

            return count_read == length_to_read;
        }

        /// <summary>
        /// Reads byte by byte and returns false at end of stream. The check follows the read, so at
        /// least one byte is read even when length_to_read is zero.
        /// </summary>
        private static bool _readBufferSlow(IReadOnlyPipe pipe, Byte[] buffer, Int32 length_to_read)
        {
            var offset = 0;

            do
            {
                var b = pipe.ReadByteBlocking();

                if (b == -1)
                    return false;

                buffer[offset] = (byte) b;
                offset++;
            }
            while (offset < length_to_read);

            return true;
        }

        /// <summary>
        /// Reads a stream to its end into the shared static buffer, doubling it whenever it is full
        /// and reading at most 4096 bytes per call. For example, a buffer of 5 with 5 bytes read
        /// grows to 10 before the next read. Returns the buffer and the number of valid bytes; the
        /// contents are overwritten by the next call.
        /// </summary>
        private static (Byte[], Int32) _readDecompressionStream(Stream stream)
        {
            var length = 0;

            while (true)
            {
                if (_decompression_stream_buffer.Length <= length)
                {
                    var new_buffer = new Byte[_decompression_stream_buffer.Length * 2];
                    Buffer.BlockCopy(_decompression_stream_buffer, 0, new_buffer, 0, _decompression_stream_buffer.Length);
                    _decompression_stream_buffer = new_buffer;
                }

                var count = Math.Min(4096, _decompression_stream_buffer.Length - length);
                var result = stream.Read(_decompression_stream_buffer, length, count);

                if (result == 0)
                    break;

                length += result;
            }

            return (_decompression_stream_buffer, length);
        }

        /// <summary>
        /// Announced key count for the current table cleanup. It is compared with the number of
        /// keys actually received before any row is deleted.
        /// </summary>
        private Int32 _table_cleanup_unique_keys_on_server_count = 0;

        #endregion

        private String _current_table_name;
        private String _progress_title;

        /// <summary>
        /// Names from table-data-start in the current stream. They select which caches
        /// InternalSynchronizeAsync refreshes afterwards.
        /// </summary>
        private readonly List<String> _processed_table_names = new List<String>();

        /// <summary>
        /// Newest deletion time seen for the current table and the ids deleted at that time. It is
        /// reset after table-data-stop writes it to the cache.
        /// </summary>
        private (Int64 time, List<Int64> list) _most_recent_deleted = (0, new List<Int64>());

        /// <summary>
        /// Ids from mark-deleted commands for the current table. They are emptied when
        /// table-data-stop deletes them.
        /// </summary>
        private readonly List<Int64> _ids_deleted_in_table = new List<Int64>();

        /// <summary>
        /// Snapshot of one table's cached sync state, sent to the server so it can return only rows
        /// after this state. The constructor checks the cache entry for this server, logs its
        /// state, and reads the latest sync times and ids for normal and deleted rows.
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        private sealed class TableInfo
        {
            private readonly DatabaseConnection _database;
            private readonly Server _server;

            public readonly Table Table;

            public readonly UnixTimestamp latest_stime;
            public readonly String latest_ids;

            public readonly UnixTimestamp latest_stime_deleted;
            public readonly String latest_ids_deleted;

            public readonly String sql_where;

            public readonly Int32 RandomValue;

            public TableInfo(Wrapper wrapper, DatabaseConnection database, Server server, Type model_type)
            {
                _database = database;
                _server = server;

                Table = Tables.GetTable(model_type);

                if (Table == null)
                {
                    Log.Fatal($"No table metadata found for model type: {model_type}");
                }

                // Random key that _openStream uses to put the tables in a random order.
                RandomValue = _rand.Next();

                TableCacheService.CheckExists(database, Table.TableName, server.ServerId);
                TableCacheService.LogSyncState(database, Table.TableName, server.ServerId);

                latest_ids = TableCacheService.CachedLatestIds(database, Table.TableName, server.ServerId);
                latest_stime = TableCacheService.CachedLatestSyncTime(database, Table.TableName, server.ServerId);

                latest_ids_deleted = TableCacheService.CachedLatestIdsDeleted(database, Table.TableName, server.ServerId);
                latest_stime_deleted = TableCacheService.CachedLatestSyncTimeDeleted(database, Table.TableName, server.ServerId);

                // Limits file and shop_asset downloads to the GUID lists stored in settings. An
                // empty setting becomes IN (0). All other tables get an empty filter.
                sql_where = model_type == typeof(FileModel) ? " file_guid IN (" + (wrapper.Settings().Get("file.guids.sql").Value.NullIfEmpty() ?? "0") + ")"
                          : model_type == typeof(ShopAssetModel) ? " shop_asset_guid IN (" + (wrapper.Settings().Get("shop_asset.guids.sql").Value.NullIfEmpty() ?? "0") + ")"
                          : String.Empty;
            }

            /// <summary>
            /// Writes one JSON object per table. Times are sent as Unix seconds and the server id
            /// as an unsigned 32-bit number.
            /// </summary>
            internal void WriteJson(JsonTextWriter json)
            {
                json.WriteStartObject();
                {
                    json.WritePropertyName("metadata");
                    Table.WriteJson(json);

                    json.WritePropertyName("latest_stime"); json.WriteValue(latest_stime.UnixTimeSeconds);
                    json.WritePropertyName("latest_ids"); json.WriteValue(latest_ids);

                    json.WritePropertyName("latest_stime_deleted"); json.WriteValue(latest_stime_deleted.UnixTimeSeconds);
                    json.WritePropertyName("latest_ids_deleted"); json.WriteValue(latest_ids_deleted);

                    json.WritePropertyName("server_id"); json.WriteValue((UInt32) _server.ServerId);
                    // Cleanup is requested per table by the build configuration. Only requested
                    // tables lead to table-cleanup commands from the server.
                    json.WritePropertyName("do_cleanup"); json.WriteValue(BuildConfig.Instance.ShouldDoTableCleanup(Table) ? 1 : 0);
                    // Sends 1 when the server has a parent server, and 0 otherwise.
                    json.WritePropertyName("skip_zero_tenant_rows"); json.WriteValue(_server.ParentServerId == 0 ? 0 : 1);

                    json.WritePropertyName("sql_where"); json.WriteValue(sql_where);
                }
                json.WriteEndObject();
            }
        }

        private static readonly Random _rand = new Random();

        /// <summary>
        /// Serializes the tables as one JSON array, in the order given, which is the random order
        /// from InternalSynchronizeAsync.
        /// </summary>
        private static String _toJson(TableInfo[] table_infos)
        {
            var string_writer = new StringWriter();
            var json = new JsonTextWriter(string_writer);

            json.WriteStartArray();
            {
                foreach (var info in table_infos)
                    info.WriteJson(json);
            }
            json.WriteEndArray();

            return string_writer.ToString();
        }
    }
}
