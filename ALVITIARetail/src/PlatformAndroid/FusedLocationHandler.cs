/*
 * Gets one location fix from the Google Play services fused provider, stores it as the latest
 * location, tags it with the current geotracking mode and logs it. Connect starts the client.
 * OnConnected registers for updates with locationRequest. The first non-null location is converted
 * and saved, IsDone is set, updates are removed, and the weakly held InstantRequest is notified. A
 * connection failure tells that request the handler is gone. OpenSettingsIfDisabledAsync checks
 * whether the device's location settings can satisfy the request and can show the system dialog to
 * change them.
 */
using Android.Content;
using Android.Gms.Common;
using Android.Gms.Location;
using Android.Locations;
using Android.OS;
using ALVITIA;
using ALVITIA.Forms;
using ALVITIA.Framework;
using Android.Gms.Common.Apis;
using Android.Runtime;
using ALVITIA.Logging;
using ALVITIA.Standard;
using System;
using System.Threading.Tasks;

namespace ALVITIA.PlatformAndroid
{
    public class FusedLocationHandler :
                      Java.Lang.Object,
                      GoogleApiClient.IConnectionCallbacks,
                      GoogleApiClient.IOnConnectionFailedListener,
                      ILocationListener
    {
        /// <summary>
        /// Built once in the constructor with this instance as its connection and failure
        /// callbacks, so the callbacks below always refer to this client.
        /// </summary>
        readonly GoogleApiClient apiclient;
        readonly LocationRequest locationRequest;
        Context context;

        /// <summary>
        /// Weak, so the handler does not keep the request alive. The getter returns null when no
        /// request was set or the request has been collected.
        /// </summary>
        System.WeakReference<InstantGeotrackingRequest> _instantRequest;

        /// <summary>
        /// Set to true after the first non-null location is handled. It is never reset here.
        /// </summary>
        public bool IsDone;
        /// <summary>
        /// Static, so it counts across all instances in the process. It goes up only when
        /// OnConnected detects a missing permission.
        /// </summary>
        static int countGpsPermissionsProblems;

        public InstantGeotrackingRequest InstantRequest
        {
            get { InstantGeotrackingRequest val; return _instantRequest != null && _instantRequest.TryGetTarget(out val) ? val : null; }
            set { _instantRequest = new System.WeakReference<InstantGeotrackingRequest>(value); }
        }

        public FusedLocationHandler(Context context)
            : base()
        {
            this.context = context;
            apiclient = new GoogleApiClient.Builder(context)
                                        .AddApi(LocationServices.API)
                                        .AddConnectionCallbacks(this)
                                        .AddOnConnectionFailedListener(this)
                                        .Build();
            locationRequest = new LocationRequest();
            // Normal interval of 20 × 60 × 1000 = 1,200,000 ms, which is 20 minutes. A fix offered
            // by another app is accepted as often as every 5,000 ms.
            locationRequest.SetInterval(20 * 60 * 1000);
            locationRequest.SetFastestInterval(5 * 1000);
            locationRequest.SetPriority(LocationRequest.PriorityBalancedPowerAccuracy);
        }

        /// <summary>
        /// The check uses the same locationRequest as the updates. The dialog therefore asks for
        /// the settings this handler actually needs.
        /// </summary>
        internal async Task OpenSettingsIfDisabledAsync()
        {
            var builder = new LocationSettingsRequest.Builder().AddLocationRequest(locationRequest);
            builder.SetAlwaysShow(true);
            var result = await LocationServices.SettingsApi.CheckLocationSettingsAsync(this.apiclient, builder.Build());

            var status = result.Status;
            // A null status is mapped to 0, the value of Success, so a missing status is logged as
            // a success. Status codes not listed here do nothing.
            switch (status?.StatusCode ?? 0)
            {
                case LocationSettingsStatusCodes.Success:
                    Log.Information("GPS enabled check: Result Success.");
                    break;
                case LocationSettingsStatusCodes.ResolutionRequired:
                    Log.Information("GPS enabled check: Location settings are not satisfied. Show the user a dialog to upgrade location settings.");

                    try
                    {
                        // Shows the resolution dialog on the current activity. The user's choice
                        // comes back to that activity under the ACTIVITY_REQUEST_CHECK_SETTINGS
                        // request code. If it cannot be started, the error is only logged.
                        var context = Platform.Android.CurrentActivity;
                        status.StartResolutionForResult(context, FormsActivity.ACTIVITY_REQUEST_CHECK_SETTINGS);
                    }
                    catch (Exception e)
                    {
                        Log.Fatal("PendingIntent unable to execute request: " + e);
                    }
                    break;
                case LocationSettingsStatusCodes.SettingsChangeUnavailable:
                    Log.Information("GPS enabled check: Location settings are inadequate, and cannot be fixed here. Dialog not created.");
                    break;
            }
        }

        /// <summary>
        /// Runs after Connect succeeds. Registering here means every reconnect registers for
        /// updates again.
        /// </summary>
        void GoogleApiClient.IConnectionCallbacks.OnConnected(Bundle connectionHint)
        {
            try
            {
                Log.Debug("FusedLocationHandler:OnConnected");
                LocationServices.FusedLocationApi.RequestLocationUpdates(apiclient, locationRequest, this);
            }
            catch (Exception e)
            {
                // A missing location permission is recognised by the exception text. The setting
                // is then marked UNAUTHORIZED so other code can read the permission state. All
                // other errors are only logged.
                if (e.ToString().Contains("Client must have "))
                {
                    Log.State("Permission: Location: UNAUTHORIZED");
                    Wrappers.LatestInstance.Settings().Set(FrameworkSettings.HardwareLocationState, "UNAUTHORIZED");
                    countGpsPermissionsProblems++;
                }
                else
                {
                    Log.Error(string.Format("{0} {1}", "FusedLocationHandler", e));
                }
            }
        }

        /// <summary>
        /// Reconnects only when the client reports it is disconnected.
        /// </summary>
        void GoogleApiClient.IConnectionCallbacks.OnConnectionSuspended(int cause)
        {
            try
            {
                if (!apiclient.IsConnected)
                {
                    apiclient.Connect();
                }
            }
            catch (Exception e)
            {
                Log.Error(string.Format("{0} {1}", "FusedLocationHandler", e));
            }
        }

        void GoogleApiClient.IOnConnectionFailedListener.OnConnectionFailed(ConnectionResult result)
        {
            try
            {
                Log.Warning("{0}:{1} => {2}", "FusedLocationHandler", "OnConnectionFailed", result);
                // Lets a waiting request stop waiting when no fix will arrive. Nothing happens if
                // there is no request or it has been collected.
                this.InstantRequest?.SendHandlerDestroyed();
            }
            catch (Exception e)
            {
                Log.Error(string.Format("{0} {1}", "FusedLocationHandler", e));
            }
        }

        /// <summary>
        /// When the client is already connected, Reconnect re-establishes the connection, and
        /// OnConnected runs again.
        /// </summary>
        public void Connect()
        {
            try
            {
                Log.Debug("FusedLocationHandler:Connect");
                if (!apiclient.IsConnected)
                {
                    apiclient.Connect();
                }
                else
                {
                    apiclient.Reconnect();
                }
            }
            catch (Exception e)
            {
                Log.Error(string.Format("{0} {1}", "FusedLocationHandler", e));
            }
        }

        /// <summary>
        /// Exceptions are logged and not passed back to the location provider.
        /// </summary>
        void ILocationListener.OnLocationChanged(Location location)
        {
            try
            {
                if (location != null)
                {
                    var _loc = new PortableLocation()
                    {
                        Latitude = location.Latitude,
                        Longitude = location.Longitude,
                        Altitude = location.Altitude,
						TimestampSensor = UnixTimestamp.FromUnixTimeSeconds(location.Time / 1000),
						TimestampSaved = UnixTimestamp.Now,
                        Provider = location.Provider,
                        ReferenceNote = string.Empty
                    };
                    // Fills ReferenceNote before the location is saved, because the same object is
                    // saved and passed on.
                    LogLocation(_loc);
                    LocationStorageHelper.SaveLatestLocationFile(Wrappers.LatestInstance, _loc);
                    this.IsDone = true;
                    // Only one fix is wanted per connection, so updates stop right after the first
                    // non-null location.
                    LocationServices.FusedLocationApi.RemoveLocationUpdates(apiclient, this);
                    this.InstantRequest?.SendLocationChanged(_loc);
                }
                else
                {
                    Log.Debug("FusedLocationHandler location is null ?");
                }
            }
            catch (Exception e)
            {
                Log.Error(string.Format("{0} {1}", "FusedLocationHandler", e));
            }
        }

        /// <summary>
        /// Enriches and logs a location. It does not save it. The reference note is chosen in this
        /// order: a recent, unexpired single request; ALWAYS mode; WORKING or WORKTIME mode only
        /// while time tracking is both enabled and working. If none of these applies, the note
        /// keeps its incoming value, which is an empty string when called from OnLocationChanged.
        /// </summary>
        public static void LogLocation(PortableLocation _loc)
        {
            var wrapper = Wrappers.LatestInstance;
            // The settings reload is scheduled even when logging is then refused.
            wrapper.Get<FrameworkSettings>().ScheduleReload();
            if (!wrapper.CanSendGeotracking())
            {
                Log.Debug("Unable to log geo tracking location because: " + wrapper.GetTimeState());
                return;
            }
            var x = wrapper.HasRequestedSingleGeotrackingRecently();
            var enabled = (bool)wrapper.Settings().Get(FrameworkSettings.TimeIsTimeEnabled);
            var working = (bool)wrapper.Settings().Get(FrameworkSettings.TimeIsTimeWorking);
            // The setting is read as a boxed long, so it must be unboxed to long before narrowing
            // to int. Casting the object straight to int would throw InvalidCastException.
            var mode = (TimeUserGeotrackingMode)(int)(long)wrapper.Settings().Get(FrameworkSettings.TimeUserGeotrackingMode);
            if (x != null && !x.IsExpired)
            {
                _loc.ReferenceNote = new
                {
                    txt = "SINGLE",
                    enabled,
                    working,
                    request_timestamp = x.RequestTimestamp.UnixTimeSeconds,
                    delay_seconds = x.DelaySeconds,
                    reason = x.Reason
                }.ToJson();
            }
            else if (mode == TimeUserGeotrackingMode.ALWAYS)
            {
                _loc.ReferenceNote = new { txt = "ALWAYS", enabled, working }.ToJson();
            }
            else if (mode == TimeUserGeotrackingMode.WORKING)
            {
                if (enabled && working)
                {
                    _loc.ReferenceNote = new { txt = "WORKING", enabled, working }.ToJson();
                }
            }
            else if (mode == TimeUserGeotrackingMode.WORKTIME)
            {
                if (enabled && working)
                {
                    _loc.ReferenceNote = new { txt = "WORKTIME", enabled, working }.ToJson();
                }
            }
            // Both lines log the same JSON under different prefixes.
            Log.State("OnLocationChanged2: " + _loc.ToJson(true));
            Log.State("Geo: " + _loc.ToJson(true));
        }
    }
}
