using System;
using ALVITIA.DeviceInformation;
using ALVITIA.Standard;

namespace ALVITIA.PlatformConsole
{
    /// <summary>
    /// The device facts of the console platform: the window's size as the screen, the memory the
    /// runtime may use; a console has no phone, mail or file viewer to hand over to, so those
    /// requests are written to standard output, and the clipboard is the app's own.
    /// </summary>
    public sealed class ConsoleDeviceService : BaseService, IDeviceService
    {
        public string Clipboard { get; private set; }

        public int ScreenWidth => (int)ConsoleForms.WindowSize.Width;

        public int ScreenHeight => (int)ConsoleForms.WindowSize.Height;

        public int NativeHeapHardLimitInMB => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));

        public void PhoneCall(string number) => Console.WriteLine("phone call: " + number);

        public void OpenEmail(string email) => Console.WriteLine("e-mail to: " + email);

        public void OpenFile(string filepath, string mime) => Console.WriteLine($"open file: {filepath} ({mime})");

        public void CopyToClipboard(string label, string text) => Clipboard = text;
    }
}
