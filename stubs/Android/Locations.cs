// Stand-in for Mono.Android's Android.Locations: the location manager's provider names and its
// provider check (no location hardware here: no provider is enabled).
namespace Android.Locations
{
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";

        public virtual bool IsProviderEnabled(string provider) => false;
    }
}
