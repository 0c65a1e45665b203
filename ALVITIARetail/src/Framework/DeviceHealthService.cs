/*
 * Gathers a device health snapshot of battery level, disk space and last foreground use, and logs
 * each value tagged with the caller's name. The foreground time lives in a timestamp file in the
 * app's internal directory. SetForegroundStamp writes that file and GetForegroundStamp reads it
 * back. Battery and disk readings are virtual so subclasses can supply platform values; this base
 * reports a fixed 100.0 battery level.
 */
namespace ALVITIA.Framework
{
	using System.Collections.Immutable;
	using System.IO;
	using ALVITIA.Forms;
	using Standard;



	public class DeviceHealthService : BaseService
	{

		private string _fullpath_stamp_foreground { get { return Path.Combine(_wrapper.Get<IStoragePathService>().GetInternalAppDirectory(), "foreground.timestamp"); } }

		public DeviceHealth CheckHealth(IWindowContext window_context, string caller)
		{
			var health = new DeviceHealth();
			health.BatteryLevel = GetBatteryLevel();
			Log.State($"{caller}: battery level: {health.BatteryLevel}");
			health.DiskSpace = GetDiskSpace();
			Log.State($"{caller}: free disk space: {health.DiskSpace.FreeBytes} bytes");
			Log.State($"{caller}: total disk space: {health.DiskSpace.TotalBytes} bytes");
			health.LastForegroundUsage = GetForegroundStamp();
			Log.State($"{caller}: last foreground usage: {health.LastForegroundUsage.UnixTimeSeconds} ({(UnixTimestamp.Now - health.LastForegroundUsage).TotalDays} days)");
			return health;
		}

		public virtual (long FreeBytes, long TotalBytes) GetDiskSpace()
		{
			// Only the first ready drive is reported; with no ready drive both counts are 0.
			foreach (var d in DriveInfo.GetDrives())
			{
				if (d.IsReady)
					return (FreeBytes: d.AvailableFreeSpace, TotalBytes: d.TotalSize);
			}
			return (FreeBytes: 0, TotalBytes: 0);
		}

		public virtual double GetBatteryLevel()
		{
			return 100.0;
		}

		public void SetForegroundStamp()
		{
			TimestampHelper.SetStamp(_fullpath_stamp_foreground);
		}

		public UnixTimestamp GetForegroundStamp()
		{
			return TimestampHelper.GetStamp(_fullpath_stamp_foreground);
		}

	}

}
