using Android.Content;
using Android.Locations;

namespace ALVITIA.Framework
{
	public static class Geo
	{
		public static PortableLocation GetCurrentLocation(Wrapper wrapper)
		{
			return LocationStorageHelper.GetCurrentLocation(wrapper);
		}

		/// <summary>
		/// A fixed position at 0,0 stamped with the current time, marked by its provider name.
		/// </summary>
		public static PortableLocation GetDefaultLocation()
		{
			return new PortableLocation()
			{
				Latitude = 0,
				Longitude = 0,
				Altitude = 0,
				TimestampSensor = UnixTimestamp.Now,
				TimestampSaved = UnixTimestamp.Now,
				Provider = "hardcoded",
			};
		}
	}
}
