/*
 * Saves a model row: adapter rows are handed to AdapterExtensions, while others are checked,
 * timestamped, written as an insert or update entry to the server's queue and then written to the
 * local SQLite table. The table write runs inside DatabaseLock. It assigns a primary key when
 * needed, replaces the row and removes older rows with the same unique_key. It then refreshes the
 * table cache. Finally OnlineModeService is triggered.
 */
using System;
using System.Threading.Tasks;
using ALVITIA.DatabaseQueries;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Retail.Adapters;
using ALVITIA.Standard;
using ALVITIA.SQLite;

namespace ALVITIA.Framework
{
    public class TableSaveService : BaseService, ITableSaveService
    {
        private static readonly Random _random = new Random();
        private static readonly AsyncLock _lockIdIncrement = new AsyncLock();

        async Task ITableSaveService.SaveAsync(IModel row)
        {
            // Rows that are not Model instances are ignored without any log.
            var modelRow = row as Model;
            if (modelRow == null)
                return;

            if (AdapterExtensions.IsAdapterRow(modelRow))
                AdapterExtensions.Save(modelRow);
            else
                await this._saveNormallyAsync(modelRow.Wrapper, modelRow);
        }

        private async Task _saveNormallyAsync(Wrapper wrapper, Model row)
        {
            // A row with no server is logged and dropped before anything is queued or stored.
            if (row.server_id == ServerIdentifier.None)
            {
                Log.Fatal("Invalid Server! The following row cannot be saved because no server is assigned: \n" + row.ToJson(false, true));
                return;
            }

            if (row.CreationMode.IsNone(ModelCreationMode.Create, ModelCreationMode.Upsert))
            {
                Log.Fatal($"Invalid CreationMode for saving! The following row cannot be saved: {row.CreationMode} \n{row.ToJson(false, true)}");
                return;
            }

            // mtime is reset on every save, while ctime is set only on the first save, so a new
            // row starts with both equal.
            row.mtime = UnixTimestamp.Now;
            if (row.ctime.IsNull())
                row.ctime = UnixTimestamp.Now;

            // IsSavedLocally only chooses the queue entry type. In both branches the queue entry
            // is written before the table write.
            if (row.IsSavedLocally == false)
            {
                this._saveInQueue(row, "insert");
                await this._saveInTableAsync(wrapper, row);
            }
            else
            {

                this._saveInQueue(row, "update");
                await this._saveInTableAsync(wrapper, row);
            }

            wrapper.Get<OnlineModeService>().Trigger();
        }

        private async Task _saveInTableAsync(Wrapper wrapper, Model row)
        {
            try
            {
                Log.Information($"save in table: {row}: start.");
                var connection = Database.Of(wrapper).GetPersistentConnection();
                var rowType = row.GetType();
                var tableName = Tables.GetTableName(rowType);
                row.ToJson();

                Log.Information($"save in table: {row}: wait for invoke...");
                await DatabaseLock.WaitForInvokeAsync(delegate
                {
                    Log.Information($"save in table: {row}: start in database thread...");
                    Log.Information($"save in table: {row}: locking for id increment...");
                    // The static lock covers reading the highest key and inserting, so that read
                    // and write stay together.
                    using (_lockIdIncrement.Lock())
                    {
                        Log.Information($"save in table: {row}: locked for id increment.");
                        Log.Information("row.primary_key before save: {0}", row.primary_key);
                        // The highest existing key as text plus one: with 41 the row gets 42, and
                        // an empty table gives null, then "0", then 1.
                        if (row.primary_key <= 0)
                        {
                            row.primary_key = 1 + int.Parse(connection.ExecuteScalar<string>("SELECT primary_key FROM " + row.Table.TableName + " ORDER BY primary_key DESC LIMIT 1") ?? "0");
                        }
                        Log.Information("row.primary_key during save: {0}", row.primary_key);

                        connection.InsertOrReplace(row, row.GetType());
                        Log.Information($"save in table: {row}: unlocking for id increment.");
                    }
                    Log.Information($"save in table: {row}: unlocked for id increment.");
                    // Keeps only the largest rowid for each unique_key. If rowids 3 and 7 share a
                    // key, rowid 3 is deleted, so the row just written wins.
                    connection.Execute("DELETE FROM \"" + tableName + "\" WHERE rowid NOT IN ( SELECT MAX(rowid) FROM " + tableName + " GROUP BY unique_key )");

                    TableCacheService.UpdateCache(connection, tableName);
                    Log.Information($"save in table: {row}: stop in database thread...");
                });
                Log.Information($"save in table: {row}: done waiting for invoke...");
                Log.Information($"save in table: {row}: stop.");
                Log.Information($"save in table: {row}: stack trace: {Environment.StackTrace}");
            }
            catch (MutexException e)
            {
                Log.Information($"save in table: {row}: error: {e}");
            }
            finally
            {
                Log.Information($"save in table: {row}: done.");
            }
        }

        private void _saveInQueue(Model row, string type)
        {
            var wrapper = row.Wrapper;
            // The random id is sent as both queue_id and _queue_id and also passed to SaveRow.
            var queueId = _random.NextLong((long)Model.OFFSET_QUEUE_ID_TRANSLATE, (long)Model.MAX_QUEUE_ID_TRANSLATE);
            var ctimeMicrosecondsFine = HighResolutionTimer.TimestampMicroseconds;
            var json = new
            {
                id = row.id,
                type,
                table = row.Table.TableName,
                user_id = wrapper.AuthenticationDetails.CurrentUser.user_ids[() => row.server_id],
                user_guid = wrapper.AuthenticationDetails.CurrentUser.user_guid,
                queue_id = queueId,
                _queue_id = queueId,
                ctime_microseconds_fine = ctimeMicrosecondsFine,
                version = Platform.MSBuild.AppVersionBuild,
                content = row,
                stack_trace = Environment.StackTrace
            }.ToJson();

            // Rows of the file and shop_asset tables are queued without a debug log of their JSON.
            if (row != null && row.Table.TableName.IsNone("file", "shop_asset"))
                Log.Debug("queue insert: " + json);

            // Empty JSON is reported as fatal and nothing is queued, but the caller still goes on
            // to the table write.
            if (string.IsNullOrEmpty(json))
            { 
                Log.Fatal($"Trying to save empty queue row (row: {row}, type: {type})");
                return;
            }

            var savedQueuedRow = QueueRowHandler.Get(WindowContext.GetEmpty(row.Wrapper), row.server_id).SaveRow(row.Wrapper, ctimeMicrosecondsFine, queueId, json, row.GetType(), type);
            // The row is told it was queued, and the queue state is reported, only when SaveRow
            // returns a stored entry.
            if (savedQueuedRow != null)
            {
                row.HandleQueued(new ModelQueuedEventArgs() { Row = row, Json = json, FullPathOfJson = savedQueuedRow.FullPath });
                wrapper.Get<QueueStateService>().ReportState(WindowContext.GetEmpty(wrapper));
            }
        }
    }
}
