/*
 * One-time rename pass over a row handler's uploaded and queued directories. It brings old file
 * names to a pattern with a seconds timestamp prefix, a normalized "_order-" number and a
 * "_microseconds-" part. Four passes run in order on each folder, and each one re-lists the
 * directory, so later passes see names already changed by earlier ones. A marker file in the
 * uploaded directory is written only after both folders are done. An exception anywhere skips the
 * marker, so the whole pass repeats on the next run.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

using ALVITIA.Framework;
using ALVITIA.Logging;

namespace ALVITIA.Framework
{

    /// <summary>HotfixFilesWithoutTimestamp class.</summary>
    /// <remarks>
    /// Hotfix for files without timestamp and with too large microseconds in name.
    /// </remarks>
    public static class HotfixFilesWithoutTimestamp
    {
        public static void Run(QueueRowHandler handler)
        {
            try
            {

                var marker = Path.Combine(handler.GetDirectoryUploaded(), ".hotfix-timestamp-1");
                Directory.CreateDirectory(handler.GetDirectoryUploaded());
                if (!File.Exists(marker))
                {
                    // Uploaded files are renamed in place and are not re-queued.
                    foreach (var folder in new string[] { handler.GetDirectoryUploaded(), handler.GetDirectoryQueued() })
                    {
                        // A.
                        // previously filename_01_de.json, where "de" was not appropriate for all files
                        foreach (var file_source in Directory.GetFiles(folder))
                        {
                            if (Path.GetFileName(file_source).StartsWith("0_"))
                            {
                                // Only names starting with "0_" are read, and the content is
                                // expected as JSON shaped like {"values":{"mtime":"..."}}. A
                                // missing, null or unparseable mtime leaves the file as it is.
                                var json = File.ReadAllText(file_source).FromJson<HotfixFilesWithoutTimestampJson>(true, false);
                                var mtime = json?.Values?.mtime;
                                if (mtime != null && DateTime.TryParseExact(mtime, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var mtimeutc))
                                {
                                    // AssumeUniversal on its own returns the value converted to
                                    // local time, so it is turned back to UTC before the seconds
                                    // are taken.
                                    mtimeutc = mtimeutc.ToUniversalTime();
                                    // Example: mtime "1970-01-01 00:01:40" gives 100, so
                                    // "0_x.json" becomes "100_x.json".
                                    var file_target = Path.Combine(folder, Path.GetFileName(file_source).ReplaceStart("0_", $"{UnixTimestamp.FromDateTime(mtimeutc).UnixTimeSeconds}_"));
                                    Log.Information("Hotfix for files without timestamp: " + Path.GetFileName(file_source));
                                    if (!handler.Wrapper.Get<IStorageFileService>().TryMove(file_source, file_target))
                                    {
                                        Log.Fatal("File move failed: hotfix for files without timestamp (code A): " + file_source + " => " + file_target);
                                    }
                                }
                            }
                        }

                        // B.
                        // older than microsecond timestamps, 1570732494_order-id.xyz
                        foreach (var file_source in Directory.GetFiles(folder))
                        {
                            // Matches names that start with exactly 13 digits and an underscore,
                            // and keeps the first 10 digits. For example,
                            // "1570732494123_order-1.json" becomes "1570732494_order-1.json".
                            var match = Regex.Match(Path.GetFileName(file_source), "^([0-9]{13})_", RegexOptions.IgnoreCase);
                            if (match.Success)
                            {
                                var old_timestamp     = match.Groups[1].Value;
                                var new_timestamp     = old_timestamp.Substring(0, 10);
                                var file_target = Path.Combine(folder, Path.GetFileName(file_source).ReplaceStart(old_timestamp + "_", new_timestamp + "_"));
                                if (!handler.Wrapper.Get<IStorageFileService>().TryMove(file_source, file_target))
                                {
                                    Log.Fatal("File move failed: hotfix for files without timestamp (code B): " + file_source + " => " + file_target);
                                }
                            }
                        }

                        // C.
                        // invalid order numbers, like "order[- ]123".
                        foreach (var file_source in Directory.GetFiles(folder))
                        {
                            // Captures the digits and spaces between "_order-" and the next
                            // underscore.
                            var match = Regex.Match(Path.GetFileName(file_source), "_order[-]([ 0-9]+)_", RegexOptions.IgnoreCase);
                            if (match.Success)
                            {
                                var old_order_number = match.Groups[1].Value;
                                var normalized = old_order_number.Replace(" ", "");
                                // Renames when the number had spaces or isn't 10 digits long: "
                                // 123" becomes "123", which is then zero-padded to "0000000123".
                                // PadLeft never shortens, so a number longer than 10 digits
                                // without spaces gets the same name back.
                                if (normalized != null && (normalized.Length != 10 || normalized != old_order_number))
                                {
                                    var new_order_number = normalized.PadLeft(10, '0');
                                    var file_target = Path.Combine(folder, Path.GetFileName(file_source).Replace("_order-" + old_order_number + "_", "_order-" + new_order_number + "_"));
                                    if (!handler.Wrapper.Get<IStorageFileService>().TryMove(file_source, file_target))
                                    {
                                        Log.Fatal("File move failed: hotfix for files without timestamp (code C): " + file_source + " => " + file_target);
                                    }
                                }
                            }
                        }

                        // D.
                        // all missing microseconds
                        foreach (var file_source in Directory.GetFiles(folder))
                        {
                            // Inserts "_microseconds-000000" before "_order-". For example,
                            // "100_order-0000000123_x.json" becomes
                            // "100_microseconds-000000_order-0000000123_x.json". A name without
                            // "_order-" comes out unchanged.
                            if (!Path.GetFileName(file_source).Contains("microseconds"))
                            {
                                var file_target = Path.Combine(folder, Path.GetFileName(file_source).Replace("_order-", "_microseconds-000000_order-"));
                                if (!handler.Wrapper.Get<IStorageFileService>().TryMove(file_source, file_target))
                                {
                                    Log.Fatal("File move failed: hotfix for files without timestamp (code D): " + file_source + " => " + file_target);
                                }
                            }
                        }
                    }
                    File.WriteAllText(marker, "1");
                }
            }
            catch (Exception e)
            {
                Log.Important($"Hotfix for files without timestamp failed: {e}");
            }
        }



        /// <summary>
        /// JSON model for pass A; only the "values" object and its "mtime" string are read.
        /// </summary>
        private class HotfixFilesWithoutTimestampJson
        {
            [Newtonsoft.Json.JsonPropertyAttribute("values")]
            internal HotfixFilesWithoutTimestampJsonValues? Values { get; set; }


            internal class HotfixFilesWithoutTimestampJsonValues
            {
                [Newtonsoft.Json.JsonPropertyAttribute("mtime")]
                internal string? mtime { get; set; }
            }
        }
    }
}
