// Stand-in for Plugin.Media (the library is not served here): on a device it opens the camera or
// the photo picker. Here there is neither, so the host (or a test) queues the files a "user"
// would take or pick in Photos; with none queued the calls answer as a cancelled dialog does
// (null / an empty list).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        Small,
        Medium,
        Large,
        Full,
        Custom,
        MaxWidthHeight,
    }

    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
        public int CustomPhotoSize { get; set; } = 100;
        public int CompressionQuality { get; set; } = 100;
    }

    /// <summary>
    /// A taken or picked photo: its file (may be null) and a way to read it.
    /// </summary>
    public class MediaFile : IDisposable
    {
        private readonly Func<Stream> _stream_getter;

        public MediaFile(string path, Func<Stream> streamGetter)
        {
            Path = path;
            _stream_getter = streamGetter;
        }

        public string Path { get; }

        public Stream GetStream() => _stream_getter();

        public void Dispose()
        {
        }
    }

    public interface IMedia
    {
        Task<bool> Initialize();
        Task<List<MediaFile>> PickPhotosAsync();
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new MediaImplementation();
    }

    public sealed class MediaImplementation : IMedia
    {
        /// <summary>
        /// Files the next take or pick returns, oldest first.
        /// </summary>
        public Queue<MediaFile> Photos { get; } = new Queue<MediaFile>();

        public Task<bool> Initialize() => Task.FromResult(true);

        public Task<List<MediaFile>> PickPhotosAsync()
        {
            var files = new List<MediaFile>();
            lock (Photos)
            {
                while (Photos.Count > 0)
                {
                    files.Add(Photos.Dequeue());
                }
            }
            return Task.FromResult(files);
        }

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            lock (Photos)
            {
                return Task.FromResult(Photos.Count > 0 ? Photos.Dequeue() : null);
            }
        }
    }
}
