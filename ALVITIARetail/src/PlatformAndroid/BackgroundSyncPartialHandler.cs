/*
 * Runs a single partial sync in the background and returns a status text, which is empty when the
 * sync reported no failure. The same ordered checks as the full sync gate it: online guess,
 * connectivity probe, readiness setting, then database setup and validation. Each check returns
 * its reason when it fails. Unlike the full sync, there is no per-server loop and no retry.
 */
using System.Threading.Tasks;
using Android.Content;
using ALVITIA.Framework;
using ALVITIA.Forms;
using ALVITIA.Logging;
using ALVITIA.PlatformAndroid;

#pragma warning disable 1591

namespace ALVITIA.PlatformAndroid
{
	/// <summary>
	/// Partial sync.
	/// </summary>
	public sealed class BackgroundSyncPartialHandler : BaseBackgroundHandler
	{
		private const int notificationId = 1;
		private const int pendingIntentId = 0;

		public BackgroundSyncPartialHandler(Context context) : base(context)
		{
		}

		public async Task<string> RunAsync()
		{
			return await _runAsync();
		}

		private async Task<string> _runAsync()
		{
			var wrapper = Wrappers.LatestInstance;
			var window_context = new ALVITIA.Forms.NullWindowContext(wrapper);
			var online = wrapper.Get<PingService>().IsOnlineProbably();
			if (!online)
			{
				return "no internet";
			}

			var result_connectivity = await wrapper.Get<PingService>().CheckConnectivityAsync();
			if (result_connectivity.CaptivePortal)
			{
				return "in captive portal";
			}

			if (result_connectivity.NotAuthenticated)
			{
				return "not authenticated";
			}

			if (!result_connectivity.Ok)
			{
				return "connectivity not ok";
			}

			var ready = wrapper.Settings().Get(FrameworkSettings.ReadyForBackgroundSync);
			if (!ready)
			{
				Log.Warning("Database is not marked as ready, skip!");
				return "database is not ready";
			}

			await DatabaseSetup.SetupDatabaseAccessAsync(wrapper);

			if (!DatabaseSetup.HasValidDatabase(wrapper))
			{
				// no valid database, so no error, no follow-up checks or actions
				Log.Information("There is no valid database.");
				return "no valid database";
			}

			var result = "";
			try
			{
				var sync = wrapper.Get<SyncService>();
				var logger_target = new SyncLoggerTarget(_ => { });
				var loggercollection = new SyncLoggerCollection(window_context, logger_target);
				// One process covers the partial sync. Failures reported through the callback and
				// exceptions thrown by the run both end up in result.
				var process = sync.GetBackgroundPartialSyncProcess(loggercollection);
				process.SetHandleFailure(m => result = "sync failed: " + m);
				await process.RunAsync(false);
			}
			catch (System.Exception exception)
			{
				result = "exception: " + exception.Message;
				Log.Error(exception);
			}

			return result;
		}
	}
}
