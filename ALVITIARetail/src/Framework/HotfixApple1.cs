/*
 * Apple-only one-time pass. It moves every file in the handler's uploaded directory whose name
 * lacks ".scaled." to the queued directory, so those files are uploaded again.
 */
using System;
using System.IO;
using ALVITIA.Framework;
using ALVITIA.Logging;
using ALVITIA.Standard;

namespace ALVITIA.Framework
{

    /// <summary>
    /// Hotfix for too-short provisioning profile for XAPPII-2472: Transfer .scaled. files to thumbnails.
    /// Should only run on apple.
    /// </summary>
    public static class HotfixApple1
    {
        //
        // MARK: - Public Functions

        public static void Run(QueueBaseHandler handler)
        {
            if (Platform.IsNot(OperatingSystem.apple))
            {
                return;
            }

            try
            {

                // The marker lives in the uploaded directory itself. It is written only after the
                // listing, so the first run never tries to move it, and later runs skip the whole
                // pass.
                var marker = Path.Combine(handler.GetDirectoryUploaded(), ".hotfix-apple-1");
                Directory.CreateDirectory(handler.GetDirectoryUploaded());
                if (!File.Exists(marker))
                {
                    foreach (var file_source in Directory.GetFiles(handler.GetDirectoryUploaded()))
                    {
                        if(!file_source.Contains(".scaled."))
                        {
                            var file_target = Path.Combine(handler.GetDirectoryQueued(), Path.GetFileName(file_source));
                            Log.Important("Apple hotfix for asset: " + Path.GetFileName(file_source));
                            if (!handler.Wrapper.Get<IStorageFileService>().TryMove(file_source, file_target))
                            {
                                Log.Fatal("File move failed: apple hotfix: " + file_source + " => " + file_target);
                            }
                        }
                    }
                    // Written even when some moves failed; those files are logged and not retried.
                    // An exception before this line leaves no marker, so the pass runs again next
                    // time.
                    File.WriteAllText(marker, "1");
                }
            }
            catch (Exception e)
            {
                Log.Important($"Apple hotfix failed: {e}");
            }
        }
    }
}
