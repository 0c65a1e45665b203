/*
 * Collects a snapshot of how much work waits in the local queues across every configured server:
 * queued rows, queued files, queued shop assets, and files and shop assets still waiting for
 * thumbnails. ReportState runs five private inspectors one after another under one static lock. It
 * logs each count, copies the counts and oldest timestamps into a QueueState and derives one
 * overall oldest timestamp. Each inspector asks ServerService for all servers, gets the matching
 * queue handler for each server with the window context, and sums the lengths of the lists it
 * returns. In the foreground the badge is set from the three queued counts.
 */
using System;
using System.Diagnostics;
using System.Linq;
using ALVITIA.Forms;
using ALVITIA.MoreLinq;
using ALVITIA.Standard;

namespace ALVITIA.Framework {
	public sealed class QueueStateService: BaseService {
		/// <summary>
		/// Static, so calls to ReportState are serialised across every instance of the service; a
		/// second caller waits until the first snapshot is finished.
		/// </summary>
		private static readonly object _lock = new object();

		/// <summary>
		/// The stopwatch is only read for the log lines, and when it is null the elapsed part of
		/// each message is empty. The five reads run in sequence, not as one atomic read.
		/// </summary>
		public QueueState ReportState(Forms.IWindowContext window_context,
				Stopwatch                                  watch = null) {
			lock (_lock) {
				var result = new QueueState();
				// An inspector that hits an exception still returns what it counted before it, so
				// a count here can be lower than the real queue size.
				var (rows, timestamp_oldest_queued_rows) = _inspectQueuedRows(window_context);
				Log.State($"Count of queued rows: {rows}. Elapsed time: {watch?.ElapsedMilliseconds}");
				var (files, timestamp_oldest_queued_files) = _inspectQueuedFiles(window_context);
				Log.State($"Count of queued files: {files}. Elapsed time: {watch?.ElapsedMilliseconds}");
				var (shop_assets, timestamp_oldest_queued_shop_assets) = _inspectQueuedShopAssets(window_context);
				Log.State($"Count of queued shop_assets: {shop_assets}. Elapsed time: {watch?.ElapsedMilliseconds}");
				var thumbnails_pending_files = _inspectPendingThumbnailsFiles(window_context);
				Log.State($"Count of pending thumbnails files: {thumbnails_pending_files}. Elapsed time: {watch?.ElapsedMilliseconds}");
				var thumbnails_pending_shop_assets = _inspectPendingThumbnailsShopAssets(window_context);
				Log.State($"Count of pending thumbnails shop_assets: {thumbnails_pending_shop_assets}. Elapsed time: {watch?.ElapsedMilliseconds}");

				result.CountQueuedRows = rows;
				result.CountQueuedFiles = files;
				result.CountQueuedShopAssets = shop_assets;
				result.CountThumbnailsPendingFiles = thumbnails_pending_files;
				result.CountThumbnailsPendingShopAssets = thumbnails_pending_shop_assets;

				result.TimestampOldestQueuedRows = timestamp_oldest_queued_rows;
				result.TimestampOldestQueuedFiles = timestamp_oldest_queued_files;
				result.TimestampOldestQueuedShopAssets = timestamp_oldest_queued_shop_assets;
				// Epoch means "no timestamp" in each kind, so those entries are dropped before
				// taking the minimum; with rows 1700 and files 1500 and shop assets at Epoch, the
				// result is 1500, and with nothing queued it is Epoch.
				result.TimestampOldestData = new[] {
						timestamp_oldest_queued_rows,
						timestamp_oldest_queued_files,
						timestamp_oldest_queued_shop_assets}
					.Where(t => t != default)
					.DefaultIfEmpty(UnixTimestamp.Epoch)
					.MinBy(t => t);

				// Pending thumbnails are left out of the badge: with 2 rows, 3 files and 0 shop
				// assets the badge shows 5.
				if (Platform.IsForeground)
					AppLauncher.SetBadgeCountThreaded(window_context.Wrapper, rows + files + shop_assets);

				return result;
			}
		}

		/// <summary>
		/// Sums queued rows over every server and finds their earliest timestamp, ignoring rows
		/// stamped Epoch. With timestamps 1700, Epoch and 1500 the result is 1500; with no rows, or
		/// only Epoch ones, it stays Epoch.
		/// </summary>
		private (int, UnixTimestamp) _inspectQueuedRows(Forms.IWindowContext window_context) {
			var count = 0;
			var oldest = UnixTimestamp.Epoch;
			// Any exception ends the whole scan, not just the current server. It is logged, and
			// the count and oldest value reached so far are returned, so servers after the failing
			// one are not counted.
			try {
				foreach (var server in _wrapper.Get<ServerService>().GetAll()) {
					var rows = QueueRowHandler.Get(window_context, server).ListQueuedRows();
					count += rows.Length;
					foreach (var row in rows) {
						var timestamp = row.GetTimestamp();
						// The Epoch test on oldest lets the first real timestamp replace the start
						// value, which would otherwise win every comparison as the smallest.
						if (timestamp != UnixTimestamp.Epoch && (oldest == UnixTimestamp.Epoch || timestamp < oldest))
							oldest = timestamp;
					}
				}
			}
			catch (Exception ex) {
				Log.Fatal(ex);
			}
			return (count, oldest);
		}

		/// <summary>
		/// Same scan and failure handling as _inspectQueuedRows, over each server's file queue
		/// handler.
		/// </summary>
		private (int, UnixTimestamp) _inspectQueuedFiles(Forms.IWindowContext window_context) {
			var count = 0;
			var oldest = UnixTimestamp.Epoch;
			try {
				foreach (var server in _wrapper.Get<ServerService>().GetAll()) {
					var files = QueueFileHandler.Get(window_context, server).ListFilesQueued();
					count += files.Length;
					foreach (var file in files) {
						var timestamp = file.GetTimestamp();
						if (timestamp != UnixTimestamp.Epoch && (oldest == UnixTimestamp.Epoch || timestamp < oldest))
							oldest = timestamp;
					}
				}
			}
			catch (Exception ex) {
				Log.Fatal(ex);
			}
			return (count, oldest);
		}

		/// <summary>
		/// Same scan again, through the shop asset queue handler, whose list method has the same
		/// name as the file handler's.
		/// </summary>
		private (int, UnixTimestamp) _inspectQueuedShopAssets(Forms.IWindowContext window_context) {
			var count = 0;
			var oldest = UnixTimestamp.Epoch;
			try {
				foreach (var server in _wrapper.Get<ServerService>().GetAll()) {
					var files = QueueShopAssetHandler.Get(window_context, server).ListFilesQueued();
					count += files.Length;
					foreach (var file in files) {
						var timestamp = file.GetTimestamp();
						if (timestamp != UnixTimestamp.Epoch && (oldest == UnixTimestamp.Epoch || timestamp < oldest))
							oldest = timestamp;
					}
				}
			}
			catch (Exception ex) {
				Log.Fatal(ex);
			}
			return (count, oldest);
		}

		/// <summary>
		/// Counts only, with no timestamp: files whose thumbnails are still pending, summed over
		/// all servers, with a partial sum on exception.
		/// </summary>
		private int _inspectPendingThumbnailsFiles(Forms.IWindowContext window_context) {
			var count = 0;
			try {
				foreach (var server in _wrapper.Get<ServerService>().GetAll()) {
					var thumbnails = QueueFileHandler.Get(window_context, server).ListFilesThumbnailsPending();
					count += thumbnails.Length;
				}
			}
			catch (Exception ex) {
				Log.Fatal(ex);
			}
			return count;
		}

		/// <summary>
		/// Same count as _inspectPendingThumbnailsFiles, through the shop asset queue handler.
		/// </summary>
		private int _inspectPendingThumbnailsShopAssets(Forms.IWindowContext window_context) {
			var count = 0;
			try {
				foreach (var server in _wrapper.Get<ServerService>().GetAll()) {
					var thumbnails = QueueShopAssetHandler.Get(window_context, server).ListFilesThumbnailsPending();
					count += thumbnails.Length;
				}
			}
			catch (Exception ex) {
				Log.Fatal(ex);
			}
			return count;
		}
	}
}
