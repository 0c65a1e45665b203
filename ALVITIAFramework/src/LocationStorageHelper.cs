using System.IO;

namespace ALVITIA.Framework
{
    /// <summary>
    /// Keeps the latest location the platform's location updates delivered in a file, so every
    /// part of the app (and the next start) reads the same current location.
    /// </summary>
    public static class LocationStorageHelper
    {
        private static readonly object _lock = new object();

        private static string _path(Wrapper wrapper)
        {
            return Path.Combine(wrapper.Get<IStoragePathService>().GetInternalAppDirectory(), "location-latest.json");
        }

        public static void SaveLatestLocationFile(Wrapper wrapper, PortableLocation location)
        {
            if (location == null)
                return;
            location.TimestampSaved = UnixTimestamp.Now;
            var path = _path(wrapper);
            lock (_lock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, location.ToJson());
            }
        }

        /// <summary>
        /// The latest saved location; the default location (0,0, "hardcoded") when none was saved
        /// or the file cannot be read.
        /// </summary>
        public static PortableLocation GetCurrentLocation(Wrapper wrapper)
        {
            var path = _path(wrapper);
            try
            {
                lock (_lock)
                {
                    if (File.Exists(path))
                        return File.ReadAllText(path).FromJson<PortableLocation>() ?? Geo.GetDefaultLocation();
                }
            }
            catch (Exception ex)
            {
                Log.Warning($"Latest location unreadable: {ex.Message}");
            }
            return Geo.GetDefaultLocation();
        }
    }
}
