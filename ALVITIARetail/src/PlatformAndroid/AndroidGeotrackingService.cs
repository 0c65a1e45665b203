/*
 * Starts location tracking on Android: an immediate request asks for always-on location permission
 * and then runs a fused location handler on the main thread, while a one-time request is stored in
 * settings and handed to an alarm.
 */
using ALVITIA.Forms;
using ALVITIA.Framework;
using System;

namespace ALVITIA.PlatformAndroid
{
	public sealed class AndroidGeotrackingService : GeotrackingService
	{
		public override void RequestLocationUpdate(IWindowContext window_context, InstantGeotrackingRequest instant_request)
		{
			var wrapper = window_context.Wrapper;

			Permissions.RequestThreaded<Permissions.LocationAlways>(wrapper, status =>
			{
				if (status == PermissionStatus.Granted)
				{
					MainThread.Of(wrapper).InvokeOnMainThreadAsync(async () =>
					{
						try
						{
							var handler = new FusedLocationHandler(global::Platform.Android.CurrentActivity)
							{
								IsDone = false,
								InstantRequest = instant_request
							};
							handler.Connect();

							if (instant_request.OpenSettingsIfDisabled)
							{
								await handler.OpenSettingsIfDisabledAsync();
							}
						}
						catch (Exception ex)
						{
							ex.Log();
						}
					});
				}
				else
				{
					// Without permission no handler is created; the request is notified instead.
					instant_request.SendHandlerDestroyed();
				}
			});
		}
		public override void RequestSingleGeotracking(GeotrackingReason reason)
		{
			"Request one-time geo tracking! reason = {0}".Information(reason.ToJson());

			// The request is saved with its timestamp and reason before the alarm is set up.
			global::Wrappers.LatestInstance.Settings().Set(FrameworkSettings.SingleGeotrackingRequest,
				new DelayedGeotrackingRequest() { RequestTimestamp = UnixTimestamp.Now, Reason = reason }.Serialize());

			AlarmReceiver.SetupAlarm(global::Platform.Android.CurrentActivity, 3);
		}
	}
}
