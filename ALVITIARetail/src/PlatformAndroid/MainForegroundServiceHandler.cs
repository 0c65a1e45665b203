/*
 * One pass of the app's background work: a log upload, a blocked check, a partial sync and a
 * nightly full sync. Each runs through Helper.RestrictFrequencyAsync with its own key and minimum
 * interval. The syncs are skipped while the foreground has been marked running within the last 30
 * minutes. The finally block always releases the tracked wake lock and calls _onFinished, even
 * after an exception, so callers can rely on that callback.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Locations;
using Android.OS;
using ALVITIA;
using ALVITIA.Expressions;
using ALVITIA.Forms;
using ALVITIA.Framework;
using Android.App;
using Android.Hardware.Usb;
using ALVITIA.Logging;
using ALVITIA.Standard;
using ALVITIA.Storage;
using ALVITIA.Barcode.Plat;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ALVITIA.PlatformAndroid
{
	static class MainForegroundServiceHandler
	{
		/// <summary>
		/// Lets Forms code run from a service that has no activity. If Forms.Init fails,
		/// IsInitialized is forced to true by reflection. If that also fails, the error is ignored.
		/// </summary>
		public static void Init()
		{
			if (!Xamarin.Forms.Forms.IsInitialized)
			{
				try
				{
					Xamarin.Forms.Forms.Init(null, new Bundle());
				}
				catch (Exception)
				{
					try
					{
						var p = typeof(Xamarin.Forms.Forms).GetProperty("IsInitialized");
						p.SetValue(null, true, null);
					}
					catch (Exception) { }
				}
			}
		}

		public static async Task StartWorkAsync(Context context, string caller, Action _onFinished)
		{
			var wrapper = Wrappers.LatestInstance;
			IWindowContext _window_context = new NullWindowContext(wrapper);
			try
			{
				// The queued row count sets the partial sync interval below: 5 minutes when rows
				// are waiting, otherwise 180.
				var queue_state = wrapper.Get<QueueStateService>().ReportState(_window_context);

				await Helper.RestrictFrequencyAsync(wrapper, caller, "foreground_log_upload", TimeSpan.FromMinutes(60), async () =>
				{
					Log.Debug(caller + ": foreground services: decided to do log upload");
					return await new BackgroundLogUploadHandler(context).RunAsync();
				});

				await Helper.RestrictFrequencyAsync(wrapper, caller, "foreground_check_blocked", TimeSpan.FromHours(2), () =>
				{
					BlockedHelper.CheckBlocked(_window_context);
					return null;
				});

				// Checks whether the foreground was marked running within the last 30 minutes.
				bool is_foreground_running = SleepWakeStatus.IsRunning("FOREGROUND", TimeSpan.FromMinutes(30));
				if (is_foreground_running)
				{
					Log.Debug(caller + ": foreground services: skip sync because foreground is running.");
				}

				if (!is_foreground_running && BuildConfig.Instance.IsServicePartialSyncEnabled)
				{
					await Helper.RestrictFrequencyAsync(wrapper, caller, "background_partial_sync", TimeSpan.FromMinutes(queue_state.CountQueuedRows > 0 ? 5 : 180), async () =>
					{
						Log.Debug(caller + ": foreground services: partial sync in background service: received lock.");
						var ret = await new BackgroundSyncPartialHandler(context).RunAsync();
						Log.Debug(caller + ": foreground services: partial sync in background service: release lock.");
						return ret;
					});
				}

				if (!is_foreground_running && BuildConfig.Instance.IsServiceFullSyncEnabled)
				{
					int hour = DateTime.Now.Hour;
					Log.Debug($"hour_local_timezone: {hour}");
					// Local hours 23 and 0 through 5 qualify. The 20-hour minimum allows at most
					// one full sync per night.
					if (hour >= 23 || hour < 6) // do the full sync only during the night
					{
						await Helper.RestrictFrequencyAsync(wrapper, caller, "background_nightly_sync", TimeSpan.FromHours(20), async () =>
						{
							Log.Debug(caller + ": foreground services: full sync in background service: received lock.");
							var ret = await new BackgroundSyncFullHandler(context).RunAsync();
							Log.Debug(caller + ": foreground services: full sync in background service: release lock.");
							return ret;
						});
					}
				}

				// Waits 2 seconds, then reports the queue state again so it reflects the work just
				// done.
				await Task.Delay(2000);
				queue_state = wrapper.Get<QueueStateService>().ReportState(_window_context);

			}
			catch (Exception e)
			{
				Log.Error(e);
			}
			finally
			{
				Log.Debug(caller + ": foreground services: stop");
				TrackingService.Track(TrackingState.EXCEPTION, "FOREGROUND_SERVICE");
				var wl = TrackingService.FindObjectById(TrackingIdentifier.ServiceBackgroundWakelockId, DateTime.Now, caller) as PowerManager.WakeLock;
				Log.Debug(caller + ": wake lock: release: " + (wl == null ? "null" : "not null"));
				wl?.Release();
				// Runs on every path, so _onFinished must not be null.
				_onFinished();
			}
		}
	}
}
