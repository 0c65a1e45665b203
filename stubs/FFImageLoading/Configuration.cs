// Stand-in for FFImageLoading.Config.Configuration, FFImageLoading.Helpers.IMiniLogger and
// FFImageLoading.ImageService (the library is not served here): the app gives the image service
// its logger at start.
using System;
using FFImageLoading.Helpers;

namespace FFImageLoading.Helpers
{
    public interface IMiniLogger
    {
        void Debug(string message);
        void Error(string errorMessage);
        void Error(string errorMessage, Exception ex);
    }
}

namespace FFImageLoading.Config
{
    public class Configuration
    {
        public IMiniLogger Logger { get; set; }
    }
}

namespace FFImageLoading
{
    public sealed class ImageService
    {
        public static ImageService Instance { get; } = new ImageService();

        public Config.Configuration Config { get; private set; } = new Config.Configuration();

        public void Initialize(Config.Configuration configuration)
        {
            Config = configuration ?? new Config.Configuration();
        }
    }
}
