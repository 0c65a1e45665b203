using ALVITIA.Standard;

namespace ALVITIA.DeviceInformation
{
    /// <summary>The garbage collections RunGarbageCollector can ask for: the youngest generation only, or all.</summary>
    public enum GarbageCollectorGeneration
    {
        Gen0,
        Full,
    }

    /// <summary>
    /// Base of the platforms' device services (Android: AppleDeviceService in DeviceService.ios.cs):
    /// screen size, memory figures, garbage collection and the hand-offs to phone, mail and file
    /// viewer come from the platform; copying to the clipboard goes through Xamarin.Essentials.
    /// </summary>
    public abstract class BaseDeviceService : BaseService, IDeviceService
    {
        public abstract int ScreenWidth { get; }
        public abstract int ScreenHeight { get; }
        public abstract int NativeHeapHardLimitInMB { get; }
        public abstract int NativeHeapSoftLimitInMB { get; }
        public abstract int NativeHeapCurrentTotalSizeInMB { get; }
        public abstract int NativeHeapCurrentFreeSizeInMB { get; }
        public abstract int MonoHeapCurrentTotalSizeInMB { get; }
        public abstract void RunGarbageCollector(GarbageCollectorGeneration generation);
        public abstract void PhoneCall(string number);
        public abstract void OpenEmail(string email);
        public abstract void OpenFile(string filepath, string mime);

        public virtual void CopyToClipboard(string label, string text)
        {
            Xamarin.Essentials.Clipboard.SetTextAsync(text).ContinueWith(t =>
                ALVITIA.Logging.Log.Warning($"clipboard: {label}: {t.Exception?.GetBaseException().Message}"),
                System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
