/*
 * Stores serialized rows as JSON files in the queued directory and lists the queued and uploaded
 * files. Both lists are sorted by path. Each filename begins with whole seconds, then six-digit
 * microseconds, then a ten-digit order number. The order number comes from a counter kept in
 * settings and goes up on every save. This handler always returns false from _isSdcardPreferred,
 * so its directories are under the external app directory. RowQueued objects built here keep a
 * reference to this handler so they can later find the uploaded directory.
 */
using ALVITIA.Forms;
using ALVITIA.Network.Http;
using ALVITIA.Standard;
using ALVITIA.Standard.Reactive;
using System;
using System.IO;
using System.Linq;

namespace ALVITIA.Framework
{
    public sealed class QueueRowHandler : QueueBaseHandler
    {
        private static readonly AtomicCache<(long, ServerIdentifier), QueueRowHandler> _cache = AtomicCache.Create<(long, ServerIdentifier), QueueRowHandler>();
        /// <summary>
        /// Settings entry holding the last order number used. _getNextOrder reads it and writes it
        /// back each time.
        /// </summary>
        private static readonly SettingsKey _settings_queue_row_lastindex = "queue.row.lastindex";
        private static Random _rand = new Random();

        public static QueueRowHandler Get(IWindowContext window_context, ServerIdentifier server_id)
        {
            return _cache.Get(
                window_context.Wrapper,
                (window_context.GetId(), server_id),
                () => new QueueRowHandler(window_context, server_id)
            );
        }

        private QueueRowHandler(IWindowContext window_context, ServerIdentifier server_id)
            : base(window_context, server_id, "rows")
        {
        }
        protected override bool _isSdcardPreferred()
        {
            return false;
        }

        /// <summary>
        /// Any listing error is logged and gives an empty array, so callers never receive null.
        /// </summary>
        public RowQueued[] ListQueuedRows()
        {
            try
            {
                return _wrapper.Get<IStorageDirectoryService>().ListFiles(GetDirectoryQueued())
                    .Where(f => f.EndsWith("json"))
                    .OrderBy(f => f)
                    .Select(f => new RowQueued(_wrapper, this, f))
                    .ToArray();
            }
            catch (Exception exception)
            {
                Log.Error(exception);
                return new RowQueued[0];
            }
        }

        public RowQueued[] ListUploadedRows()
        {
            try
            {
                return _wrapper.Get<IStorageDirectoryService>().ListFiles(GetDirectoryUploaded())
                    .Where(f => f.EndsWith("json"))
                    .OrderBy(f => f)
                    .Select(f => new RowQueued(_wrapper, this, f))
                    .ToArray();
            }
            catch (Exception exception)
            {
                Log.Error(exception);
                return new RowQueued[0];
            }
        }

        private static string _formatFilename(Wrapper wrapper, long timestamp_us, long queue_ext_id, Type model_type, string queue_type)
        {
            var extension = "json";
            // For timestamp_us 5000042, microseconds is 42, padded to "000042", and
            // timestamp_seconds is 5.
            var microseconds = timestamp_us % 1000000;
            var timestamp_seconds = (timestamp_us - microseconds) / 1000000;
            // Each call spends one order number, even if the later write fails.
            var order = _getNextOrder(wrapper);
            return timestamp_seconds
                    + "_microseconds-" + microseconds.ToString().PadLeft(6, '0')
                    + "_order-" + order.ToString().PadLeft(10, '0')
                    + "_queue_ext_id-" + queue_ext_id
                    + "_table-" + model_type.Name
                    + "_queue_type-" + queue_type
                    + "_date-" + UnixTimestamp.FromUnixTimeSeconds(timestamp_seconds).FormatInternational().Replace(":", "-").Replace(" ", "_")
                    + "_random-" + _rand.NextLong()
                    + "." + extension;
        }

        /// <summary>
        /// Reads the stored last index, adds one, stores it and returns it. Consecutive saves
        /// therefore get rising numbers.
        /// </summary>
        internal static long _getNextOrder(Wrapper wrapper)
        {
            var order = (long)wrapper.Settings().Get(_settings_queue_row_lastindex);
            order++;
            wrapper.Settings().Set(_settings_queue_row_lastindex, order);
            return order;
        }

        /// <summary>
        /// The wrapper argument is used only for the order counter. All file writes go through this
        /// handler's own _wrapper.
        /// </summary>
        public RowQueued SaveRow(Wrapper wrapper, long timestamp_us, long queue_ext_id, string json, Type model_type, string queue_type)
        {
            try
            {
                var full_path = Path.Combine(GetDirectoryQueued(), _formatFilename(wrapper, timestamp_us, queue_ext_id, model_type, queue_type));

                _wrapper.Get<IStorageFileService>().WriteAllText(full_path, json);
                File.WriteAllText(full_path, json);
                // The queued file is flagged to be skipped by backup.
                _wrapper.Get<IStorageFileService>().SetSkipBackupAttribute(full_path, true);

                return new RowQueued(_wrapper, this, full_path);
            }
            catch (Exception exception)
            {
                // On failure the error is logged as fatal and null is returned, so callers must
                // check for null.
                Log.Fatal(exception);
                return null;
            }
        }
    }
}
