/*
 * Runs a complete sync in the background and returns a short status text, which is empty when no
 * server reported a failure. The checks run in a fixed order: a quick online guess, a connectivity
 * probe, the readiness setting, then database setup and validation. The first check that fails
 * returns its reason, and no sync is attempted.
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
	/// Full sync.
	/// </summary>
	public sealed class BackgroundSyncFullHandler : BaseBackgroundHandler
	{
		private const int notificationId = 1;
		private const int pendingIntentId = 0;

		public BackgroundSyncFullHandler(Context context) : base(context)
		{
		}

		public async Task<string> RunAsync()
		{
			return await _runAsync();
		}

		private async Task<string> _runAsync()
		{
			// Services come from the most recent wrapper, and the null window context lets the
			// sync loggers run without any UI.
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

			// Database access has to be set up before HasValidDatabase is asked.
			await DatabaseSetup.SetupDatabaseAccessAsync(wrapper);

			if (!DatabaseSetup.HasValidDatabase(wrapper))
			{
				// no valid database, so no error, no follow-up checks or actions
				Log.Information("There is no valid database.");
				return "no valid database";
			}

			var result = "";
			// Each attempt syncs every server again. A round with no failure ends the loop;
			// otherwise up to three rounds run, and the last round's text is returned.
			for (var attempt = 0; attempt < 3; ++attempt) // try sync at most 3 times
			{
				result = "";
				foreach (var server in wrapper.Get<ServerService>().GetAll())
				{
					try
					{
						if (!DatabaseSetup.HasValidDatabase(wrapper))
						{
							continue;
						}

						var sync = wrapper.Get<SyncService>();
						var logger_target = new SyncLoggerTarget(_ => { });
						var loggercollection = new SyncLoggerCollection(window_context, logger_target);
						var process = sync.GetCompleteProcess(loggercollection);
						// The failure callback overwrites result, so when several servers fail
						// only the last message is kept.
						process.SetHandleFailure(m => result = "sync failed: " + m);
						await process.RunAsync(false);
					}
					catch (System.Exception exception)
					{
						result = "exception: " + exception.Message;
						Log.Error(exception);
					}
				}

				if (result == "")
				{
					break;
				}
			}

			return result;
		}
	}
}
