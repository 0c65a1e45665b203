/*
 * Queries Android system services for device state on behalf of the shared settings helper: Google
 * Play Services availability, location permission and providers, Wi-Fi strength and per-cell
 * mobile signal strength. It can also open the system location settings screen. Each query looks
 * up its Android service from the current activity or the application context, and most catch
 * failures and log them instead of throwing. The location check writes a state string into the
 * framework settings, so later readers of HardwareLocationState depend on this method having run.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Common;
using Android.Locations;
using Android.Media;
using Android.Net.Wifi;
using Android.OS;
using Android.Provider;
using Android.Telephony;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Logging;
using ALVITIA.MoreLinq;
using ALVITIA.Standard;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Xamarin.Forms;
using static Android.App.ActivityOptions;
using static ALVITIA.Standard.SequenceExtensions;
using NFCAdapter = Android.Nfc.NfcAdapter;
using Settings = Android.Provider.Settings;

namespace ALVITIA.PlatformAndroid
{
    /// <summary>
    /// ISystemSettingsHelper implementation
    /// </summary>
	public sealed class AndroidSystemSettingsHelper : SystemSettingsHelper
	{
        /// <summary>
        /// Checks whether the Google Play Services are available. If not, an error dialog will be displayed.
        /// </summary>
		public override void CheckPlayServices()
		{
            // Play Services are checked only against a live activity, because the error dialog
            // below needs one to attach to; without it the check is skipped with a warning.
            var context = Platform.Android.CurrentActivity;
            if (context == null)
            {
                Log.Warning("CheckPlayServices: context is null. " + System.Environment.StackTrace);
                return;
            }

			// Start is paired with the Stop after the catch, so Stop is reached both on success
			// and after a handled exception.
			Watcher.Start(typeof(AndroidSystemSettingsHelper), nameof(GoogleApiAvailability.IsGooglePlayServicesAvailable));
            try
            {
                int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(context);
                if (resultCode != ConnectionResult.Success)
                {
                    Log.Fatal("Google play services problem: resultCode = {0}", resultCode);
                    if (GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                    {
                        Log.Error("Google Play Services: IsUserResolvableError: {0}", GoogleApiAvailability.Instance.GetErrorString(resultCode));
                        // The dialog uses request code 1000; the app then exits after a fixed
                        // 4-second delay whether or not the user acted on the dialog.
                        GoogleApiAvailability.Instance.ShowErrorDialogFragment(context, resultCode, 1000);
                        Task.Run(async () =>
                        {
                            await Task.Delay(4000);
                            // Exit is marshalled back to the UI thread, because the delay runs on
                            // a thread-pool task.
                            Device.BeginInvokeOnMainThread(() => Platform.Exit());
                        }).Forget();
                    }
                    else
                    {
                        Log.Fatal("Google play services are not supported");
                    }
                }
                else
                {
                    Log.Information("Google Play Services: OK");
                }
            }
            catch (Exception e)
            {
				Log.Error("Error during Google Play Services check: {0}", e);
            }
			Watcher.Stop();
        }

        /// <summary>
        /// Checks whether the GPS is enabled
        /// </summary>
		/// <returns><c>true</c> if the GPS provider is enabled.</returns>
        public override bool CheckIsLocationEnabled()
        {
            var wrapper = Wrappers.LatestInstance;

            // Falls back to the application context when no activity is current.
            var context = Platform.Android.CurrentActivity ?? Android.App.Application.Context;
            if (context == null)
            {
                Log.Warning("CheckIsLocationEnabled: context is null. " + System.Environment.StackTrace);
                // A missing context or LocationManager yields true, so callers do not treat an
                // unavailable service as disabled GPS.
                return true;
            }

            var locationManager = (LocationManager)context.GetSystemService(Context.LocationService);
            if (locationManager == null)
            {
                Log.Warning("CheckIsLocationEnabled: LocationManager is null. " + System.Environment.StackTrace);
                return true;
            }

            // Only the LocationAlways permission counts as authorized.
            var authorized = Permissions.CheckStatus<Permissions.LocationAlways>(wrapper) == PermissionStatus.Granted;
            var gpsEnabled = locationManager.IsProviderEnabled(LocationManager.GpsProvider);
            var networkEnabled = locationManager.IsProviderEnabled(LocationManager.NetworkProvider);
            Log.Debug("LocationManager.IsProviderEnabled (LocationManager.GpsProvider): {0}", gpsEnabled);
            Log.Debug("LocationManager.IsProviderEnabled (LocationManager.NetworkProvider): {0}", networkEnabled);
            // The branches rank the states, and missing permission wins over everything:
            // permission denied with GPS on stores UNAUTHORIZED but still returns true. GPS off
            // with network on stores NETWORK_ONLY; both off stores DISABLED.
            if (!authorized)
            {
                Log.State("Permission: Location: UNAUTHORIZED");
                _wrapper.Settings().Set(FrameworkSettings.HardwareLocationState, "UNAUTHORIZED");
            }
            else if (gpsEnabled)
            {
                Log.State("Permission: Location: OK");
                _wrapper.Settings().Set(FrameworkSettings.HardwareLocationState, "OK");
            }
            else if (!gpsEnabled & networkEnabled)
            {
                Log.State("Permission: Location: NETWORK_ONLY");
                _wrapper.Settings().Set(FrameworkSettings.HardwareLocationState, "NETWORK_ONLY");
            }
            else if (!gpsEnabled && !networkEnabled)
            {
                Log.State("Permission: Location: DISABLED");
                _wrapper.Settings().Set(FrameworkSettings.HardwareLocationState, "DISABLED");
            }
            // The result reflects only the GPS provider, not the permission or the network
            // provider.
            return gpsEnabled;
        }

        /// <summary>
        /// Determine the wifi signal level in the range of 0 = min to 1 = max
        /// </summary>
        /// <returns>Returns the wifi signal level</returns>
        public override double GetWifiSignalLevel()
        {
            try
            {
                var wifiManager = (WifiManager)Android.App.Application.Context.GetSystemService(Context.WifiService);
                var level = wifiManager.ConnectionInfo.Rssi;

                // Ten buckets make the result a tenth per step; for example, a bucket of 7 returns
                // 0.7.
                var numberOfLevels = 10;
                var signal = WifiManager.CalculateSignalLevel(level, numberOfLevels);
                Log.Information(string.Format("Wifi signal level is {0} of {1}", signal, numberOfLevels));
                return ((double)signal) / ((double)numberOfLevels);
            }
            catch (Exception e)
            {
                Log.Error(string.Format("Wifi signal level could not be determined: {0}", e));
                // -1 lies outside the normal range, so callers can tell a failure apart from a
                // weak signal.
                return -1;
            }
        }

        /// <summary>
        /// Determine the cell signal level in dBm. 
        /// </summary>
        /// <returns>Returns the cell signal level</returns>
        public override ImmutableArray<(string cellType, int dBm)> GetCellSignalLevel()
        {
            // One entry is added for each GSM, LTE, CDMA or WCDMA cell the telephony service
            // reports; other cell types are skipped silently.
            var entries = new List<(string cellType, int dBm)>();
            try
            {
                var telephonyManager = (TelephonyManager)Android.App.Application.Context?.GetSystemService(Context.TelephonyService);
                // A null context, service or cell list leaves the list empty rather than throwing.
                if (telephonyManager?.AllCellInfo != null)
                {
                    foreach (var cellInfo in telephonyManager.AllCellInfo)
                    {
                        // Each cell is guarded on its own, so one unreadable cell is logged and
                        // the rest are still collected.
                        try
                        {
                            if (cellInfo is CellInfoGsm cellInfoGsm)
                            {
                                var cellSignalStrengthGsm = cellInfoGsm.CellSignalStrength;
                                entries.Add(("GSM", cellSignalStrengthGsm.Dbm));
                            }
                            else if (cellInfo is CellInfoLte cellInfoLte)
                            {
                                var cellSignalStrengthLte = cellInfoLte.CellSignalStrength;
                                entries.Add(("LTE", cellSignalStrengthLte.Dbm));
                            }
                            else if (cellInfo is CellInfoCdma cellInfoCdma)
                            {
                                var signalStrength = cellInfoCdma.CellSignalStrength;
                                entries.Add(("CDMA", signalStrength.Dbm));
                            }
                            else if (cellInfo is CellInfoWcdma cellInfoWcdma)
                            {
                                var signalStrength = cellInfoWcdma.CellSignalStrength;
                                entries.Add(("WCDMA", signalStrength.Dbm));
                            }
                        }
                        catch (Exception e)
                        {
                            Log.Error(string.Format("{0} signal level could not be determined: {1}", cellInfo?.GetType().Name, e));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.Warning(string.Format("Mobile signal level could not be determined: {0}", e));
            }
            // Only the log line drops duplicates, keyed on the type and dBm joined as text: two
            // LTE cells at -95 both key "LTE-95" and are logged once but returned twice.
            Log.Information($"Mobile signal levels: {entries.DistinctBy(e => e.cellType + e.dBm).Select(entry => $"cell type {entry.cellType} is {entry.dBm} dBm").Join(", ")} ");
            return entries.ToImmutableArray();
        }

        /// <summary>
        /// Opens the settings displaying the available location sources.
        /// </summary>
		public override void OpenLocationSettings()
		{
            // Launches the system screen for choosing location sources from the current activity.
            var activity = Platform.Android.CurrentActivity;
            var intent = new Intent(Settings.ActionLocationSourceSettings);
            activity.StartActivity(intent);
		}
	}
}
