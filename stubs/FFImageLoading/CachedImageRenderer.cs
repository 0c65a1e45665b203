// Stand-in for FFImageLoading.Forms.Platform.CachedImageRenderer (the library's Android part): the
// app calls Init once at start so that CachedImage has its renderer; here CachedImage is drawn by
// the app's own renderers, so Init only records that it ran.
namespace FFImageLoading.Forms.Platform
{
    public static class CachedImageRenderer
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(bool? enableFastRenderer)
        {
            IsInitialized = true;
        }
    }
}
