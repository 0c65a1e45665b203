using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ALVITIA.PlatformConsole
{
    /// <summary>
    /// Starts Xamarin.Forms on the LinuxConsole platform, as a phone platform's <c>Forms.Init</c>
    /// does: its services, the device facts of a window, system styles, the main thread.
    /// <see cref="Attach"/> shows an application: it marks the views as shown (also those no Skia
    /// renderer of <see cref="ConsoleSkia"/> draws) and lays the main page out in the window.
    /// </summary>
    public static class ConsoleForms
    {
        public static bool IsInitialized { get; private set; }

        public static Size WindowSize { get; private set; }

        /// <param name="store_directory">folder of Xamarin.Forms' application store</param>
        /// <param name="window_size">the window's size in device-independent units</param>
        public static void Init(string store_directory, Size window_size)
        {
            if (IsInitialized)
                return;

            WindowSize = window_size;
            Device.PlatformServices = new ConsolePlatformServices(store_directory);
            Device.Info = new ConsoleDeviceInfo(window_size);
            Device.SetIdiom(TargetIdiom.Desktop);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            DependencyService.Register<ConsoleSystemResourcesProvider>();

            // The framework's own main-thread helper posts to the same loop.
            ALVITIA.Standard.MainThread.PlatformIsMainThread = _ => !ConsoleMainThread.IsInvokeRequired;
            ALVITIA.Standard.MainThread.PlatformBeginInvokeOnMainThread = (_, action) => ConsoleMainThread.BeginInvokeOnMainThread(action);

            IsInitialized = true;
        }

        /// <summary>
        /// Shows the application: every view it holds now or later counts as shown on the platform,
        /// and its main page fills the window. Call on the main thread.
        /// </summary>
        public static void Attach(Application application)
        {
            application.DescendantAdded += (sender, e) => _enable(e.Element);
            _enable(application);
            application.MainPage?.Layout(new Rectangle(Point.Zero, WindowSize));
        }

        private static void _enable(Element element)
        {
            if (element is VisualElement visual)
                visual.IsPlatformEnabled = true;
            foreach (var child in ((IElementController)element).LogicalChildren)
                _enable(child);
        }

        private sealed class ConsoleDeviceInfo : DeviceInfo
        {
            public ConsoleDeviceInfo(Size size)
            {
                ScaledScreenSize = size;
                PixelScreenSize = size;
                CurrentOrientation = size.Width >= size.Height ? DeviceOrientation.Landscape : DeviceOrientation.Portrait;
            }

            public override Size PixelScreenSize { get; }

            public override Size ScaledScreenSize { get; }

            public override double ScalingFactor => 1;
        }
    }
}
