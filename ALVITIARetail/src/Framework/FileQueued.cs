/*
 * Represents one file waiting to upload, with its upload progress tracked through marker files on
 * disk rather than in memory. GetMissingChunks splits the content into chunks and asks
 * IsChunkUploaded about each one. That check looks for an empty marker file, which
 * SetChunkUploaded creates or deletes in a per-file folder under the handler's temp directory.
 * After the upload, PostUpload moves the file to the handler's uploaded directory and removes the
 * marker folder. QueueForReupload instead moves the file to the queued directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ALVITIA.Framework;
using ALVITIA.Logging;
using ALVITIA.Network.Http;
using ALVITIA.Standard;

namespace ALVITIA.Framework
{

    /// <summary>
    /// A File to be uploaded.
    /// </summary>
    public sealed class FileQueued
    {
        public string FullPathAsset => _full_path;


        private readonly Wrapper _wrapper;
        private readonly QueueBaseHandler _service;
        private readonly string _full_path;


        /// <summary>Initialises a new instance of the <see cref="FileQueued" /> class.</summary>
        /// <param name="full_path">full path and filename</param>
        public FileQueued(Wrapper wrapper, QueueBaseHandler service, string full_path)
        {
            _wrapper   = wrapper;
            _service   = service;
            // A null path becomes empty, so later string and Path operations never receive null.
            _full_path = full_path ?? string.Empty;
        }


        /// <summary>
        /// Returns only chunks whose marker is absent, and flags the last returned entry as last.
        /// That entry is the file's final chunk only when the final chunk is still missing. Empty
        /// content yields an empty array.
        /// </summary>
        public (int offset, int size, bool is_last_chunk)[] GetMissingChunks(byte[] full_bytes, int chunk_size_max)
        {
            var chunks = new List<(int offset, int size, bool is_last_chunk)>();

            for (var offset = 0; offset < full_bytes.Length; offset += chunk_size_max)
            {
                // The final chunk takes whatever remains. For 10 bytes with a maximum of 4,
                // offsets 0, 4 and 8 give sizes 4, 4 and 2, because 8 + 4 >= 10 yields 10 - 8.
                var chunk_size = offset + chunk_size_max >= full_bytes.Length ? full_bytes.Length - offset : chunk_size_max;
                if (!IsChunkUploaded(offset, chunk_size))
                {
                    chunks.Add((offset, chunk_size, false));
                }
            }

            if (chunks.Count > 0)
            {
                var (offset, size, _) = chunks[chunks.Count - 1];
                chunks[chunks.Count - 1] = (offset, size, true);
            }

            return chunks.ToArray();
        }


        public void PostUpload()
        {
            try
            {
                // Keeps the file name and changes only the directory; if the file already sits in
                // the uploaded directory, no move happens.
                var new_path = Path.Combine(_service.GetDirectoryUploaded(), Path.GetFileName(_full_path));
                Log.Debug("move asset: {0} -> {1}", _full_path, new_path);
                if (_full_path != new_path)
                {
                    _wrapper.Get<IStorageFileService>().TryMove(_full_path, new_path);
                }

                // Same folder name that GetChunkMarkerFile builds, so every chunk marker for this
                // file is removed together.
                var folder_marker = Path.Combine(_service.GetDirectoryTemp(), Path.GetFileName(_full_path) + "_chunk-marker");
                if (Directory.Exists(folder_marker))
                {
                    Directory.Delete(folder_marker, true);
                }
            }
            catch (Exception e)
            {
                Log.Fatal(e);
                // The exception is logged and rethrown, so callers see a failed move or cleanup;
                // QueueForReupload only logs.
                throw;
            }
            
        }

        public string GetChunkMarkerFile(long offset, long size)
        {
            var folder_marker = Path.Combine(_service.GetDirectoryTemp(), Path.GetFileName(_full_path) + "_chunk-marker");
            Directory.CreateDirectory(folder_marker);

            // The marker name encodes offset and size, so offset 4 with size 4 gives "_4_4". A
            // chunk therefore counts as uploaded only when it is split with the same chunk size.
            return Path.Combine(folder_marker, string.Format("_{0}_{1}", offset, size));
        }

        public bool IsChunkUploaded(long offset, long size)
        {
            try
            {
                // GetChunkMarkerFile creates the marker folder, so even this check leaves a folder
                // behind. Any IO error counts as not uploaded.
                return File.Exists(GetChunkMarkerFile(offset, size));
            }
            catch (Exception e)
            {
                Log.Warning(e);
                return false;
            }
        }


        /// <summary>
        /// true creates an empty marker and false deletes it, and repeating either call changes
        /// nothing. Errors are logged but not thrown, so a failed write just leaves the chunk to be
        /// sent again.
        /// </summary>
        public void SetChunkUploaded(long offset, long size, bool value)
        {
            try
            {
                var file_marker = GetChunkMarkerFile(offset, size);
                Directory.CreateDirectory(Path.GetDirectoryName(file_marker));

                if (value)
                {
                    if (!File.Exists(file_marker))
                    {
                        File.WriteAllBytes(file_marker, new byte[] {});
                    }
                }
                else
                {
                    if (File.Exists(file_marker))
                    {
                        File.Delete(file_marker);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Warning(e);
            }
        }


        public void QueueForReupload()
        {
            try
            {
                var new_path = Path.Combine(_service.GetDirectoryQueued(), Path.GetFileName(_full_path));
                Log.Debug("move asset: {0} -> {1}", _full_path, new_path);
                if (_full_path != new_path)
                {
                    _wrapper.Get<IStorageFileService>().TryMove(_full_path, new_path);
                }
            }
            catch(Exception e)
            {
                Log.Fatal(e);
            }
        }


        /// <summary>
        /// Reads the whole file into memory, and returns null after logging if the file can't be
        /// read.
        /// </summary>
        public byte[]? ContentAsset()
        {
            try
            {
                return File.ReadAllBytes(_full_path);
            }
            catch (Exception e)
            {
                Log.Error(e);
                return null;
            }
        }



        public UnixTimestamp GetTimestamp()
        {
            // Uses the creation time, while IsNewerThan compares the last write time. Unlike
            // IsNewerThan, this method lets IO exceptions propagate.
            return UnixTimestamp.FromDateTime(new FileInfo(_full_path).CreationTimeUtc);
        }


        /// <summary>
        /// Gets a value indicating whether this instance is newer than the specified timestamp.
        /// </summary>
        /// <returns><c>true</c> if this instance is newer than the specified timestamp; otherwise, <c>false</c>.</returns>
        /// <param name="timestamp">Timestamp.</param>
        public bool IsNewerThan(UnixTimestamp timestamp)
        {
            try
            {
                return UnixTimestamp.FromDateTime(File.GetLastWriteTimeUtc(_full_path)) > timestamp;
            }
            catch(Exception e)
            {
                Log.Error($"error while checking if file is newer than {timestamp.FormatInternational()}: {_full_path}: {e}");
                return false;
            }
        }

        public override string ToString() => $"[FileQueued: _full_path={_full_path}]";
    }
}
