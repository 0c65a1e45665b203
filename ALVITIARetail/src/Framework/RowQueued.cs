/*
 * Handles one file in a queue. It keeps the owning handler, so PostUpload can move the file into
 * that handler's uploaded directory under the same name. The move looks at whether the source and
 * destination each exist and handles all four combinations. Failures during the move are logged
 * rather than thrown, except those raised while building the paths. ContentData reads the file's
 * text and puts a descriptive message in place of empty content. GetTimestamp uses the file's UTC
 * creation time.
 */
using ALVITIA.Forms;
using ALVITIA.Network.Http;
using System;
using System.IO;

namespace ALVITIA.Framework
{
    public sealed class RowQueued
    {
        private readonly Wrapper _wrapper;
        /// <summary>
        /// The owning handler. It is only used to find the uploaded directory when the file is
        /// moved.
        /// </summary>
        private readonly QueueBaseHandler _service;
        private readonly string _full_path;

        public string FullPath => _full_path;

        public RowQueued(Wrapper wrapper, QueueBaseHandler service, string full_path)
        {
            _wrapper = wrapper;
            _service = service;
            _full_path = full_path;
        }

        /// <summary>
        /// Any exception while building the paths or moving is logged as fatal and then thrown
        /// again to the caller.
        /// </summary>
        public void PostUpload()
        {
            try
            {
                var path_old = _full_path;
                // Only the directory changes; the file name stays the same.
                var path_new = Path.Combine(_service.GetDirectoryUploaded(), Path.GetFileName(path_old));
                _postUpload(path_old, path_new);
            }
            catch (Exception exception)
            {
                Log.Fatal(exception);
                throw;
            }
        }
        private void _postUpload(string path_old, string path_new)
        {
            Log.Debug($"move data: {path_old} -> {path_new}");

            var source_exists = File.Exists(path_old);
            var destination_exists = File.Exists(path_new);

            Log.Debug($"source file exists: " + (source_exists ? "yes" : "no"));
            Log.Debug($"destination file exists: " + (destination_exists ? "yes" : "no"));

            // The uploaded directory is created first, so the move does not fail because the
            // folder is missing.
            var dirname = Path.GetDirectoryName(path_new);
            if (!string.IsNullOrEmpty(dirname))
                Directory.CreateDirectory(dirname);

            // The normal case: the file is still queued and has not been uploaded yet.
            if (source_exists && !destination_exists)
            {
                if (!_wrapper.Get<ALVITIA.Standard.IStorageFileService>().TryMove(path_old, path_new))
                {
                    Log.Fatal("File move failed: post upload move: " + path_old + " => " + path_new);
                }
                // The source is deleted only once the destination is confirmed. This covers a
                // TryMove that reported failure but copied the file anyway.
                if (File.Exists(path_new))
                {
                    File.Delete(path_old);
                }
            }
            else if (!source_exists && destination_exists)
            {
                // huh, somehow this did already get moved
                Log.Debug("file is already moved? who did this? " + path_old);
            }
            else if (source_exists && destination_exists)
            {
                // how can the file exist in both places?
                Log.Warning("file exists in both places?? " + path_old);

                try
                {
                    var source = File.ReadAllText(path_old);
                    var destination = File.ReadAllText(path_new);

                    if (source == destination)
                    {
                        // same data, we can safely drop the original, it did just get moved somehow

                        Log.Debug("duplicate files: same content: " + path_old + ", " + path_new);

                        if (!_wrapper.Get<ALVITIA.Standard.IStorageFileService>().TryMove(path_old, path_new))
                        {
                            Log.Fatal("File move failed: post upload move: " + path_old + " => " + path_new);
                        }

                        // after this check, the destination must exist with the content, so we can safely delete the source file
                        if (File.Exists(path_new))
                        {
                            File.Delete(path_old);
                        }
                    }
                    else
                    {
                        // different data, just rename the original and upload it

                        Log.Debug("duplicate files: same NOT content: " + path_old + ", " + path_new);

                        // For "a.json" this gives "a.json_renamed-<microseconds>.json". The
                        // renamed file stays in the queued directory and its name still ends in
                        // "json", so ListQueuedRows lists it again.
                        var path_backup = $"{path_old}_renamed-{HighResolutionTimer.TimestampMicroseconds}{Path.GetExtension(path_old)}";
                        if (!_wrapper.Get<ALVITIA.Standard.IStorageFileService>().TryMove(path_old, path_backup))
                        {
                            Log.Fatal("File move failed: rename duplicate but different queue file: " + path_old + " => " + path_backup);
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Read or move errors here are logged and not thrown, so PostUpload still
                    // returns normally.
                    Log.Fatal(exception);
                }
            }
            else if (!source_exists && !destination_exists)
            {
                // huh, file exists nowhere?
                Log.Warning("file exists nowhere?? " + path_old);
            }
        }
        /// <summary>
        /// File.ReadAllText throws if the file is missing. Empty content becomes an error message,
        /// so the method never returns an empty string. For example, a 120-byte file read as empty
        /// gives the "length = 120, but data was empty" message.
        /// </summary>
        public string ContentData()
        {
            var data = File.ReadAllText(_full_path);
            long bytes = new FileInfo(_full_path).Length;
            if (string.IsNullOrEmpty(data))
            {
                if (bytes > 0)
                {
                    Log.Fatal($"Unable to read file content correctly: length = {bytes}, but data was empty, path = {_full_path}");
                    data = $"Unable to read file content correctly: length = {bytes}, but data was empty, path = {_full_path}";
                }
                else
                {
                    Log.Fatal($"Unable to read file content, file is empty: length = {bytes}, path = {_full_path}");
                    data = $"Unable to read file content, file is empty: length = {bytes}, path = {_full_path}";
                }
            }
            return data;
        }
        public UnixTimestamp GetTimestamp()
        {
            // The creation time comes from the filesystem, not from the timestamp encoded in the
            // filename.
            return UnixTimestamp.FromDateTime((new FileInfo(_full_path)).CreationTimeUtc);
        }
        public override string ToString()
        {
            return $"[QueuedRow: FullPath={_full_path}]";
        }
    }
}
