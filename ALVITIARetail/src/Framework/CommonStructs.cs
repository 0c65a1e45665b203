/*
 * QueueState gathers counts and oldest timestamps for queued rows, files and shop assets, counts
 * of pending thumbnails, and the oldest data timestamp in one value. ReleaseState gives the app's
 * release stage fixed integer codes.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Expressions;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Standard;
using ALVITIA.Standard.Exceptions;
using Xamarin.Forms;

namespace ALVITIA.Framework {
	public struct QueueState {
		public int CountQueuedRows;
		public int CountQueuedFiles;
		public int CountQueuedShopAssets;
		public int CountThumbnailsPendingFiles;
		public int CountThumbnailsPendingShopAssets;
		public UnixTimestamp TimestampOldestQueuedRows;
		public UnixTimestamp TimestampOldestQueuedFiles;
		public UnixTimestamp TimestampOldestQueuedShopAssets;
		public UnixTimestamp TimestampOldestData;
	}

	/// <summary>
	/// The release state of this App.
	/// </summary>
	public enum ReleaseState: int {
		/// <summary>
		/// The codes are explicit and skip 2, so an integer cast to this enum names a member only
		/// for 0, 1, 3 or 4.
		/// </summary>
		UNKNOWN = 0
		,OLD = 1
		,BETA = 3
		,PROD = 4
	}
}
