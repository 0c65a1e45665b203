/*
 * Loads an image for drawing from a local file or a URL, and shares decoded images through the
 * SkiaImageMemory cache keyed by path. TryLoad picks a branch by the resource's runtime type. File
 * resources are decoded straight from their full path. URL resources map to a cache file in the
 * external app directory and are downloaded only when no usable copy is on disk. A static per-path
 * lock serialises the check, decode and download steps for URL images across requests, and every
 * successful branch raises the image's use count before handing it to the success callback.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace ALVITIA.Skia
{
    /// <summary>
    /// One queued load of a file or URL image. Exactly one of the success or failure callbacks
    /// runs, from the finally block.
    /// </summary>
    public sealed class SkiaImageMemoryRequest
    {
        private readonly Wrapper _wrapper;
        private readonly IDrawImageFactory _image_factory;
        private readonly ALVITIA.Forms.ImageResource _resource;
        private readonly System.Threading.CancellationToken _cancellationToken;
        private readonly Action<SkiaImageMemory> _onSuccess;
        private readonly Action _onFailure;
        /// <summary>
        /// Entries are only ever added here, one per distinct URL cache path, so the same lock
        /// object is handed out for a path for the life of the process.
        /// </summary>
        private static readonly ConcurrentDictionary<string, object> _pathLocks = new ConcurrentDictionary<string, object>();

        public SkiaImageMemoryRequest(Wrapper wrapper, IDrawImageFactory image_factory, ALVITIA.Forms.ImageResource resource, System.Threading.CancellationToken cancellationToken, Action<SkiaImageMemory> onSuccess, Action onFailure)
        {
            _wrapper = wrapper;
            _image_factory = image_factory;
            _resource = resource;
            _cancellationToken = cancellationToken;
            _onSuccess = onSuccess;
            _onFailure = onFailure;
        }

        /// <summary>
        /// On every path that cannot produce an image, result stays null: a null path or URI, a
        /// missing file, a null decode or a resource type matched by neither case. That null is
        /// what sends the finally block to the failure callback.
        /// </summary>
        internal void TryLoad()
        {
            SkiaImageMemory result = null;
            try
            {
                switch (_resource)
                {
                    case ALVITIA.Forms.FileImageResource resource:
                        {
                            // A null full path skips all loading, so the request ends in failure
                            // without touching the disk.
                            var path = resource.GetFullPath();
                            if (path != null)
                            {
                                // A cache hit only raises the use count. The caller must Decrement
                                // once per successful result.
                                if (SkiaImageMemory.TryGet(path, out var memory))
                                {
                                    memory.Increment();
                                    result = memory;
                                }
                                else
                                {
                                    // A missing local file is neither fetched nor retried, and the
                                    // request simply fails.
                                    if (File.Exists(path))
                                    {
                                        var bitmap = DrawBitmap.Decode(_image_factory, path);
                                        if (bitmap != null)
                                        {
                                            DrawImage image = DrawImage.FromBitmap(bitmap);
                                            if (image != null)
                                            {
                                                // The new entry's use count is raised once for this
                                                // caller before it is stored, so the cache and the
                                                // caller hold the same instance.
                                                var new_memory = new SkiaImageMemory(path, image);
                                                new_memory.Increment();
                                                SkiaImageMemory.Store(new_memory);
                                                result = new_memory;
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        }
                    case ALVITIA.Forms.UriImageResource resource:
                        {
                            var uri = resource.GetUri();
                            if (uri != null)
                            {
                                var url = uri.AbsoluteUri;
                                // The MD5 of the absolute URL names the cache file, so the same
                                // URL always maps to the same file.
                                var key = _stringToGUID(url).ToStringUpper();
                                var path = Path.Combine(_wrapper.Get<IStoragePathService>().GetExternalAppDirectory(), "uri", key);
                                // Creates the uri folder before any read or download targets it.
                                Directory.CreateDirectory(Path.GetDirectoryName(path));
                                // GetOrAdd yields one lock object per path, so two requests for
                                // the same URL cannot both miss the cache and write the same file
                                // at once. The second request waits and then finds the first one's
                                // stored memory.
                                lock (_pathLocks.GetOrAdd(path, _ => new object()))
                                {
                                if (SkiaImageMemory.TryGet(path, out var memory))
                                {
                                    memory.Increment();
                                    result = memory;
                                }
                                else
                                {
                                    // A file left by an earlier run is reused without contacting
                                    // the server, even if the remote image has since changed.
                                    if (File.Exists(path))
                                    {
                                        var bitmap = DrawBitmap.Decode(_image_factory, path);
                                        if (bitmap != null)
                                        {
                                            DrawImage image = DrawImage.FromBitmap(bitmap);
                                            if (image != null)
                                            {
                                                var new_memory = new SkiaImageMemory(path, image);
                                                new_memory.Increment();
                                                SkiaImageMemory.Store(new_memory);
                                                result = new_memory;
                                            }
                                        }
                                    }
                                    // Runs when the file is missing, or when the existing file
                                    // failed to decode.
                                    if (result == null)
                                    {
                                        try
                                        {
                                            // The download writes straight to the cache path, so
                                            // the decode that follows reads whatever the fetch
                                            // left there.
                                            _fetchHttp(url, path);
                                            // The download swallows its own errors, so a failed
                                            // fetch shows up here as a missing or undecodable
                                            // file.
                                            var bitmap = DrawBitmap.Decode(_image_factory, path);
                                            if (bitmap != null)
                                            {
                                                DrawImage image = DrawImage.FromBitmap(bitmap);
                                                if (image != null)
                                                {
                                                    var new_memory = new SkiaImageMemory(path, image);
                                                    new_memory.Increment();
                                                    SkiaImageMemory.Store(new_memory);
                                                    result = new_memory;
                                                }
                                            }
                                        }
                                        catch (Exception error)
                                        {
                                            Log.Error($"Download: url: {url} error: {error}");
                                            // Rethrowing still runs the finally block, so the
                                            // failure callback fires before the exception reaches
                                            // the worker loop.
                                            throw;
                                        }
                                    }
                                }
                                }
                            }
                            break;
                        }
                }
            }
            finally
            {
                // Because this check runs in finally, an exception thrown in either branch, such
                // as a decode error, still triggers the failure callback before it propagates.
                if (result != null)
                {
                    _onSuccess?.Invoke(result);
                }
                else
                {
                    _onFailure?.Invoke();
                }
            }
        }

        private void _fetchHttp(string url, string output_file)
        {
            try
            {
                // For a URL whose scheme is not HTTP or HTTPS the cast throws, and the catch below
                // only logs it. The caller then finds no usable file.
                var http_request = (HttpWebRequest)WebRequest.Create(url);
                http_request.UserAgent = "syvonex app";
                // Timeout covers getting the response, 5 s, while ReadWriteTimeout covers each
                // stream read, 20 s.
                http_request.ReadWriteTimeout = 20 * 1000; // ms
                http_request.Timeout = 5 * 1000; // ms
                // GetResponse throws for error status codes, so only a successful response body is
                // copied to disk.
                using (var response = http_request.GetResponse())
                {
                    using (var responseStream = response.GetResponseStream())
                    {
                        // Create truncates, so a shorter download over an older file leaves none
                        // of its trailing bytes.
                        using (var stream = File.Create(output_file))
                        {
                            responseStream.CopyTo(stream);
                        }
                    }
                }
            }
            catch (Exception error)
            {
                // Errors from the request, the response or the file write are only logged as
                // warnings. A file cut short partway through the copy stays on disk and is what
                // the next decode reads.
                Log.Warning(error);
            }
        }

        /// <summary>
        /// Hashing the UTF-8 bytes of the URL gives a fixed-length name that is valid in a file
        /// path, whatever characters the URL contains.
        /// </summary>
        private static Guid _stringToGUID(string value)
        {
            var md5 = MD5.Create();
            // The 16-byte MD5 hash fits the Guid constructor exactly.
            return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(value)));
        }
    }
}
