namespace ALVITIA.DeviceInformation
{
    /// <summary>
    /// What the running device offers the app: its screen size in pixels, memory limits and the
    /// hand-offs to the phone, mail, file viewer and clipboard. Each platform head registers its
    /// own implementation (Apple/Android: AppleDeviceService : BaseDeviceService).
    /// </summary>
    public interface IDeviceService
    {
        int ScreenWidth { get; }
        int ScreenHeight { get; }
        int NativeHeapHardLimitInMB { get; }
        void PhoneCall(string number);
        void OpenEmail(string email);
        void OpenFile(string filepath, string mime);
        void CopyToClipboard(string label, string text);
    }
}
