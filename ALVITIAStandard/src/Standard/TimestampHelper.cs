using System.IO;

namespace ALVITIA.Standard
{
    /// <summary>
    /// Stamp files: a file that holds the time (Unix seconds) something last happened, so the time
    /// survives a restart of the app.
    /// </summary>
    public static class TimestampHelper
    {
        public static void SetStamp(string full_path)
        {
            var directory = Path.GetDirectoryName(full_path);
            if (!string.IsNullOrEmpty(directory))
                Directory.CreateDirectory(directory);
            File.WriteAllText(full_path, UnixTimestamp.Now.UnixTimeSeconds.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The stamp's time; the null timestamp when there is no stamp or it cannot be read.
        /// </summary>
        public static UnixTimestamp GetStamp(string full_path)
        {
            try
            {
                return File.Exists(full_path) && long.TryParse(File.ReadAllText(full_path).Trim(), out var seconds)
                    ? UnixTimestamp.FromUnixTimeSeconds(seconds)
                    : default;
            }
            catch (IOException ex)
            {
                Log.Warning($"Stamp {full_path} unreadable: {ex.Message}");
                return default;
            }
        }
    }
}
