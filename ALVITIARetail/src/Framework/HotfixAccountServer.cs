/*
 * One-time migration that moves queue files from the "-99-" row, asset and file directories under
 * the external app directory into their "-1-" counterparts. Each source/target pair runs
 * separately with its own marker file. A failure in one pair therefore doesn't stop the others,
 * and a finished pair isn't repeated on a later run. Uploaded and queued files both land in a
 * queued directory, so they are sent again; thumbnail-pending files keep their role.
 */
using System;
using System.IO;
using ALVITIA.Framework;
using ALVITIA.Logging;
using ALVITIA.Standard;

namespace ALVITIA.Framework
{

    /// <summary>HotfixAccountServer class.</summary>
    public static class HotfixAccountServer
    {
        public static void Run(Wrapper wrapper)
        {
            try
            {
                _moveFiles(wrapper, "rows-99-uploaded", "rows-1-queued"          );
                _moveFiles(wrapper, "rows-99-queued"  , "rows-1-queued"          );
                _moveFiles(wrapper, "assets-99-uploaded", "assets-1-queued"      );
                _moveFiles(wrapper, "assets-99-queued", "assets-1-queued"        );
                _moveFiles(wrapper, "assets-99-thumbnail-pending", "assets-1-thumbnail-pending");
                _moveFiles(wrapper, "files-99-uploaded" , "files-1-queued"       );
                _moveFiles(wrapper, "files-99-queued"  , "files-1-queued"        );
                _moveFiles(wrapper, "files-99-thumbnail-pending" , "files-1-thumbnail-pending");
            }
            catch (Exception e)
            {
                Log.Important($"Hotfix account server: failed: {e}");
            }
        }


        private static void _moveFiles(
            Wrapper wrapper,
            string v1,
            string v2)
        {
            try
            {
                var source_folder = Path.Combine(wrapper.Get<IStoragePathService>().GetExternalAppDirectory(), v1);
                var target_folder = Path.Combine(wrapper.Get<IStoragePathService>().GetExternalAppDirectory(), v2);
                // Both folders are created first, so the listing and the moves never hit a missing
                // directory.
                Directory.CreateDirectory(source_folder);
                Directory.CreateDirectory(target_folder);

                // The marker is keyed on the source folder name, for example
                // ".hotfix-account-rows-99-queued".
                var marker = Path.Combine(wrapper.Get<IStoragePathService>().GetExternalAppDirectory(), ".hotfix-account-" + v1);
                if (!File.Exists(marker))
                {
                    if (Directory.Exists(source_folder))
                    {
                        foreach (var file_source in Directory.GetFiles(source_folder))
                        {
                            var file_target = Path.Combine(target_folder, Path.GetFileName(file_source));
                            Log.Important("Hotfix account server: Move file to new directory: " + file_source + " => " + file_target);
                            if (!wrapper.Get<IStorageFileService>().TryMove(file_source, file_target))
                            {
                                Log.Fatal("Hotfix account server: File move failed: " + file_source + " => " + file_target);
                            }
                        }
                    }

                    // Written after the loop whether or not each move succeeded. Files whose move
                    // failed are only logged and are not retried by this hotfix.
                    File.WriteAllText(marker, "1");
                }
            }
            catch (Exception e)
            {
                // Catching here keeps one failed pair from skipping the remaining calls in Run.
                Log.Important($"Hotfix account server: move from {v1} to {v2} failed: {e}");
            }
        }
    }
}
