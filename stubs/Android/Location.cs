// Stand-in for Mono.Android's Android.Locations (Location; LocationManager is in Locations.cs), Android.Provider (settings), Android.Telephony,
// Android.Net.Wifi, Android.Nfc and Android.Annotation, and for Google Play services' location API
// (Android.Gms.*). There is no GPS, radio, NFC or Play services here: providers are off, no fix
// is delivered, a Play services client never connects and settings checks answer "unavailable";
// an NFC tag reaches the app only when the host hands one to the activity.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;

namespace Android.Locations
{
    public class Location : Java.Lang.Object
    {
        public Location(string provider) => Provider = provider;

        public string Provider { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
        public float Accuracy { get; set; }
        public float Speed { get; set; }
        public float Bearing { get; set; }
        public long Time { get; set; }
        public bool HasAccuracy => Accuracy > 0;
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
        public const string ActionSettings = "android.settings.SETTINGS";
        public const string ActionWifiSettings = "android.settings.WIFI_SETTINGS";
        public const string ActionBluetoothSettings = "android.settings.BLUETOOTH_SETTINGS";
        public const string ActionDateSettings = "android.settings.DATE_SETTINGS";
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
        public const string ActionManageUnknownAppSources = "android.settings.MANAGE_UNKNOWN_APP_SOURCES";
        public const string ActionIgnoreBatteryOptimizationSettings = "android.settings.IGNORE_BATTERY_OPTIMIZATION_SETTINGS";
        public const string ActionNfcSettings = "android.settings.NFC_SETTINGS";

        /// <summary>The device's secure settings: one Android ID a process.</summary>
        public static class Secure
        {
            public const string AndroidId = "android_id";
            public const string LocationMode = "location_mode";

            private static readonly string _android_id = Guid.NewGuid().ToString("N").Substring(0, 16);

            public static string GetString(ContentResolver resolver, string name) => name == AndroidId ? _android_id : null;
            public static int GetInt(ContentResolver resolver, string name, int default_value) => default_value;
        }

        public static class Global
        {
            public const string AutoTime = "auto_time";
            public const string AutoTimeZone = "auto_time_zone";

            public static int GetInt(ContentResolver resolver, string name, int default_value) => default_value;
        }

        public static class System
        {
            public static int GetInt(ContentResolver resolver, string name, int default_value) => default_value;
        }
    }

    public static class DocumentsContract
    {
        public static bool IsDocumentUri(Context context, Android.Net.Uri uri) => false;
    }

    public static class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ActionVideoCapture = "android.media.action.VIDEO_CAPTURE";
        public const string ExtraOutput = "output";
    }
}

namespace Android.Telephony
{
    public class TelephonyManager : Java.Lang.Object
    {
        public string DeviceId => null;
        public string Imei => null;
        public string NetworkOperatorName => "";
        public string SimOperatorName => "";
        public IList<CellInfo> AllCellInfo => new List<CellInfo>();
    }

    public abstract class CellInfo : Java.Lang.Object
    {
        public bool IsRegistered { get; set; }
    }
}

namespace Android.Net.Wifi
{
    public class WifiManager : Java.Lang.Object
    {
        public bool IsWifiEnabled => false;
        public WifiInfo ConnectionInfo { get; } = new WifiInfo();

        /// <summary>Android's scale: -100 dBm and below is level 0, -55 dBm and above the top level.</summary>
        public static int CalculateSignalLevel(int rssi, int num_levels)
        {
            const int min = -100, max = -55;
            if (rssi <= min)
                return 0;
            if (rssi >= max)
                return num_levels - 1;
            return (int)((float)(rssi - min) * (num_levels - 1) / (max - min));
        }
    }

    public class WifiInfo : Java.Lang.Object
    {
        public int Rssi => -127;
        public string SSID => "<unknown ssid>";
        public int LinkSpeed => 0;
    }
}

namespace Android.Nfc
{
    public class NfcManager : Java.Lang.Object
    {
        public NfcAdapter DefaultAdapter => null;
    }

    public class NfcAdapter : Java.Lang.Object
    {
        public const string ActionNdefDiscovered = "android.nfc.action.NDEF_DISCOVERED";
        public const string ActionTagDiscovered = "android.nfc.action.TAG_DISCOVERED";
        public const string ActionTechDiscovered = "android.nfc.action.TECH_DISCOVERED";
        public const string ExtraTag = "android.nfc.extra.TAG";
        public const string ExtraNdefMessages = "android.nfc.extra.NDEF_MESSAGES";
        public const string ExtraId = "android.nfc.extra.ID";

        /// <summary>This machine has no NFC adapter.</summary>
        public static NfcAdapter GetDefaultAdapter(Context context) => null;

        public bool IsEnabled => false;
        public void EnableForegroundDispatch(Android.App.Activity activity, Android.App.PendingIntent intent, IntentFilter[] filters, string[][] tech_lists) { }
        public void DisableForegroundDispatch(Android.App.Activity activity) { }
    }

    /// <summary>A tag read: the host that reads one makes it with its id and techs and hands it to the activity in an intent.</summary>
    public class Tag : Java.Lang.Object, Android.OS.IParcelable
    {
        private readonly byte[] _id;
        private readonly string[] _tech_list;

        public Tag(byte[] id, params string[] tech_list)
        {
            _id = id;
            _tech_list = tech_list;
        }

        public byte[] GetId() => (byte[])_id.Clone();
        public IList<string> GetTechList() => new List<string>(_tech_list);

        public int DescribeContents() => 0;
        public void WriteToParcel(Android.OS.Parcel dest, Android.OS.ParcelableWriteFlags flags) => dest.WriteString(Convert.ToHexString(_id));
    }
}

namespace Android.Annotation
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class TargetApiAttribute : Attribute
    {
        public int Value { get; set; }
    }
}

namespace Android.Gms.Common
{
    public class ConnectionResult : Java.Lang.Object
    {
        public const int Success = 0;
        public const int ServiceMissing = 1;

        public ConnectionResult(int error_code) => ErrorCode = error_code;

        public int ErrorCode { get; }
        public bool IsSuccess => ErrorCode == Success;
        public bool HasResolution => false;
        public string ErrorMessage => IsSuccess ? null : "Google Play services are missing";
        public void StartResolutionForResult(Android.App.Activity activity, int request_code) { }
    }

    /// <summary>Google Play services are not installed on the stand-in host.</summary>
    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        public int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.ServiceMissing;
        public bool IsUserResolvableError(int error_code) => false;
        public bool ShowErrorDialogFragment(Android.App.Activity activity, int error_code, int request_code) => false;
        public string GetErrorString(int error_code) => error_code == ConnectionResult.Success ? "SUCCESS" : "SERVICE_MISSING";
        public Android.App.Dialog GetErrorDialog(Android.App.Activity activity, int error_code, int request_code) => new Android.App.AlertDialog(activity);
    }
}

namespace Android.Gms.Common.Apis
{
    public class Api : Java.Lang.Object
    {
    }

    public class Statuses : Java.Lang.Object
    {
        public Statuses(int status_code) => StatusCode = status_code;

        public int StatusCode { get; }
        public bool IsSuccess => StatusCode == 0;
        public void StartResolutionForResult(Android.App.Activity activity, int request_code) { }
    }

    /// <summary>A Play services client: without Play services it never connects (Connect reports the failure).</summary>
    public class GoogleApiClient : Java.Lang.Object
    {
        private readonly List<IConnectionCallbacks> _callbacks = new List<IConnectionCallbacks>();
        private readonly List<IOnConnectionFailedListener> _failed = new List<IOnConnectionFailedListener>();

        public bool IsConnected { get; private set; }
        public bool IsConnecting => false;

        public void Connect()
        {
            foreach (var listener in _failed)
                listener.OnConnectionFailed(new Android.Gms.Common.ConnectionResult(Android.Gms.Common.ConnectionResult.ServiceMissing));
        }

        public void Reconnect() => Connect();
        public void Disconnect() => IsConnected = false;

        public interface IConnectionCallbacks
        {
            void OnConnected(Bundle connectionHint);
            void OnConnectionSuspended(int cause);
        }

        public interface IOnConnectionFailedListener
        {
            void OnConnectionFailed(Android.Gms.Common.ConnectionResult result);
        }

        public class Builder : Java.Lang.Object
        {
            private readonly GoogleApiClient _client = new GoogleApiClient();

            public Builder(Context context)
            {
            }

            public Builder AddApi(Api api) => this;
            public Builder AddConnectionCallbacks(IConnectionCallbacks callbacks) { _client._callbacks.Add(callbacks); return this; }
            public Builder AddOnConnectionFailedListener(IOnConnectionFailedListener listener) { _client._failed.Add(listener); return this; }
            public GoogleApiClient Build() => _client;
        }
    }
}

namespace Android.Gms.Location
{
    public interface ILocationListener
    {
        void OnLocationChanged(Android.Locations.Location location);
    }

    public class LocationRequest : Java.Lang.Object
    {
        public const int PriorityHighAccuracy = 100;
        public const int PriorityBalancedPowerAccuracy = 102;
        public const int PriorityLowPower = 104;
        public const int PriorityNoPower = 105;

        public long Interval { get; private set; }
        public long FastestInterval { get; private set; }
        public int Priority { get; private set; }

        public static LocationRequest Create() => new LocationRequest();
        public LocationRequest SetInterval(long millis) { Interval = millis; return this; }
        public LocationRequest SetFastestInterval(long millis) { FastestInterval = millis; return this; }
        public LocationRequest SetPriority(int priority) { Priority = priority; return this; }
    }

    public class LocationSettingsRequest : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            public Builder AddLocationRequest(LocationRequest request) => this;
            public Builder SetAlwaysShow(bool show) => this;
            public LocationSettingsRequest Build() => new LocationSettingsRequest();
        }
    }

    public static class LocationSettingsStatusCodes
    {
        public const int Success = 0;
        public const int ResolutionRequired = 6;
        public const int SettingsChangeUnavailable = 8502;
    }

    public class LocationSettingsResult : Java.Lang.Object
    {
        public Android.Gms.Common.Apis.Statuses Status { get; set; }
    }

    public interface ISettingsApi
    {
        Task<LocationSettingsResult> CheckLocationSettingsAsync(Android.Gms.Common.Apis.GoogleApiClient client, LocationSettingsRequest request);
    }

    public interface IFusedLocationProviderApi
    {
        Task RequestLocationUpdates(Android.Gms.Common.Apis.GoogleApiClient client, LocationRequest request, ILocationListener listener);
        Task RemoveLocationUpdates(Android.Gms.Common.Apis.GoogleApiClient client, ILocationListener listener);
    }

    public static class LocationServices
    {
        public static Android.Gms.Common.Apis.Api API { get; } = new Android.Gms.Common.Apis.Api();
        public static ISettingsApi SettingsApi { get; } = new Unavailable();
        public static IFusedLocationProviderApi FusedLocationApi { get; } = new Unavailable();

        private sealed class Unavailable : ISettingsApi, IFusedLocationProviderApi
        {
            public Task<LocationSettingsResult> CheckLocationSettingsAsync(Android.Gms.Common.Apis.GoogleApiClient client, LocationSettingsRequest request)
                => Task.FromResult(new LocationSettingsResult { Status = new Android.Gms.Common.Apis.Statuses(LocationSettingsStatusCodes.SettingsChangeUnavailable) });

            public Task RequestLocationUpdates(Android.Gms.Common.Apis.GoogleApiClient client, LocationRequest request, ILocationListener listener) => Task.CompletedTask;
            public Task RemoveLocationUpdates(Android.Gms.Common.Apis.GoogleApiClient client, ILocationListener listener) => Task.CompletedTask;
        }
    }
}
