using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.PlatformConsole.Services;
using ALVITIA.Retail;

namespace ALVITIA.PlatformConsole
{
    /// <summary>
    /// What the phone's main activity does once the start is done: the app's styles, the test
    /// dialogs in test mode, then the retail FormsApp on the console window, shown and started;
    /// and the test server that drives it.
    /// </summary>
    public static class ConsoleFormsApp
    {
        public static FormsApp Application { get; private set; }

        public static void Load(ConsoleOptions options)
        {
            var wrapper = ConsoleStart.Wrapper;
            // as the phone's splash does with the opening intent's data: the first page hands it to the edition's router
            FormsApplication.LinkUrl = options.Link;
            ConsoleMainThread.BeginInvokeOnMainThread(() =>
            {
                ALVITIA.Framework.AppStyle.Initialize(wrapper);
                if (global::Platform.TestMode)
                    wrapper.Services.Add<ALVITIA.Framework.TestDialogService, ALVITIA.Standard.Services.BaseDialogService>(2000, () => new ALVITIA.Framework.TestDialogService());

                Application = new FormsApp(new ConsoleRootPageNativeContext(wrapper, options.WindowSize));
                ConsoleSkia.Attach(wrapper, Application.MainPage, options.WindowSize);
                ConsoleForms.Attach(Application);
                Application.SendStart();
                wrapper.SendAfterAppStart();
            });

            if (options.Port > 0)
                wrapper.Get<TestServerService>().Start(options.Port);
        }
    }
}
