/*
 * Moves files from the older queue directory names, which lack the "-1-" segment, into the
 * handler's current queued and uploaded directories. It keeps no marker, so it runs on every call.
 * Once an old directory is empty the pass does nothing, and files whose move failed are tried
 * again next time.
 */
using System;
using System.IO;
using ALVITIA.Framework;
using ALVITIA.Logging;
using ALVITIA.Standard;

namespace ALVITIA.Framework
{

    /// <summary>
    /// Hotfix for migrating the queue directories from old to new names.
    /// </summary>
    public static class HotfixMigrateOldDirectories
    {
        //
        // MARK: - Public Functions

        public static void Run(QueueBaseHandler handler)
        {
            try
            {
                foreach (var folder in new string[] { handler.GetDirectoryQueued(), handler.GetDirectoryUploaded() })
                {
                    // The current folder is created first so the moves have a target.
                    Directory.CreateDirectory(folder);

                    if (folder.Contains("-1-"))
                    {
                        // Example: ".../rows-1-queued" maps to ".../rows-queued"; Replace changes
                        // every "-1-" in the full path. The old directory itself is left in place.
                        var folder_old = folder.Replace("-1-", "-");
                        if (Directory.Exists(folder_old))
                        {
                            foreach (var file_source in Directory.GetFiles(folder_old))
                            {
                                var file_target = Path.Combine(folder, Path.GetFileName(file_source));
                                Log.Important("Migrate old directories: Move file to new directory: " + file_source + " => " + file_target);
                                if (!handler.Wrapper.Get<IStorageFileService>().TryMove(file_source, file_target))
                                {
                                    Log.Fatal("File move failed: migrate old directories: " + file_source + " => " + file_target);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.Important($"Migrate old directories failed: {e}");
            }
        }
    }
}
