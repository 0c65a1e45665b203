using Android.Content;
using Android.Locations;
using ALVITIA.Framework;
using ALVITIA.Forms;
using ALVITIA.Logging;
using ALVITIA.Standard;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
	public class GeotrackingService : BaseService
	{
		public virtual void RequestLocationUpdate(IWindowContext window_context, InstantGeotrackingRequest request)
		{
			request.SendLocationChanged(LocationStorageHelper.GetCurrentLocation(window_context.Wrapper));
		}

		/// <summary>
		/// Does nothing here; subclasses override it.
		/// </summary>
		public virtual void RequestSingleGeotracking(GeotrackingReason reason)
		{
			// overwrite when we want to update the server with the new location
		}

		public virtual void PrepareBackgroundTracking()
		{
			// overwrite when we want to prepare background geotracking (only needed for android)
		}

		public readonly static WindowProgressToken TokenGeoUpdate = (WindowProgressToken)234783745385748937;
		/// <summary>
		/// Returns at once; handle_result gets the location on the main thread later. It may be
		/// null if reading failed, or the stored, stale one if no update arrived before timeout.
		/// </summary>
		public void RequestLocationUpdate(IWindowContext window_context, TimeSpan timeout, Action<PortableLocation> handle_result, bool redirect_to_settings_if_disabled = false)
		{
			var wrapper = window_context.Wrapper;
			Tasks.Forget(Task.Run(async () =>
			{
				PortableLocation location = null;
				// call directly as OpenDialog also returns immediatelly
				window_context.GetWindowProgressHandler().Start(GeotrackingService.TokenGeoUpdate);

				try
				{
					location = Geo.GetCurrentLocation(this._wrapper);

					Log.Debug("location old: " + location.ToJson(false, true, true, false));
					// A fresh fix is only requested when the stored one is implausible or its
					// sensor time is more than 2 minutes away from now.
					if (location.IsPlausible == false
						|| Math.Abs(UnixTimestamp.Now.UnixTimeSeconds - location.TimestampSensor.UnixTimeSeconds) > 2 * Seconds.PerMinute)
					{
						bool is_busy = true;
						var handler = new InstantGeotrackingRequest();
						handler.LocationChanged += (s, e) =>
						{
							location = e;
							is_busy = false;
						};
						// A destroyed handler also ends the wait, leaving the old location.
						handler.HandlerDestroyed += (s, e) =>
						{
							is_busy = false;
						};
						handler.OpenSettingsIfDisabled = redirect_to_settings_if_disabled;

						RequestLocationUpdate(window_context, handler);


						Log.Debug("busy loop: start");
						UnixTimestamp timestamp_start = UnixTimestamp.Now;
						// Polls every 500 ms, so the real wait can exceed timeout by up to half a
						// second.
						while (is_busy && UnixTimestamp.Now - timestamp_start <= timeout)
						{
							Log.Debug("busy loop: still busy");
							await Task.Delay(500);
						}
						Log.Debug("busy loop: stop");
					}
				}
				catch (Exception ex)
				{
					Dialogs.OpenMessageBox(window_context, "#error gps exception".Translate() + "\n\n" + ex);
					Log.Error(ex);
				}
				// call directly as CloseDialog also returns immediatelly
				window_context.GetWindowProgressHandler().Stop(GeotrackingService.TokenGeoUpdate);



				Log.Debug($"location = {location}");
				MainThread.Of(wrapper).WaitForInvokeOnMainThread(() =>
				{
					handle_result?.Invoke(location);
				});
			}));
		}
	}
}
