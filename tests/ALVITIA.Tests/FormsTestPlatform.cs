using System.IO;
using ALVITIA.PlatformConsole;
using Xamarin.Forms;

namespace ALVITIA.Tests
{
    /// <summary>
    /// Starts Xamarin.Forms for tests on App.Console's LinuxConsole platform (its services and
    /// main-thread loop), once per test run; work posted to the main thread runs on that loop.
    /// </summary>
    public static class FormsTestPlatform
    {
        public static void Init()
        {
            ConsoleForms.Init(Path.Combine(Path.GetTempPath(), "alvitia-tests-forms"), new Size(800, 600));
            ConsoleMainThread.StartThread();
        }
    }
}
