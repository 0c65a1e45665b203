using ALVITIA.Forms;
using Xamarin.Forms;

namespace ALVITIA.PlatformConsole
{
    /// <summary>
    /// The window of the console platform that the app's root page lives in: the size given on
    /// the command line; a console window does not turn, so an orientation lock is only recorded.
    /// </summary>
    public sealed class ConsoleRootPageNativeContext : IRootPageNativeContext
    {
        private readonly Wrapper _wrapper;
        private readonly Size _window_size;

        public ConsoleRootPageNativeContext(Wrapper wrapper, Size window_size)
        {
            _wrapper = wrapper;
            _window_size = window_size;
        }

        /// <summary>
        /// The orientation the app asked to keep, or null when it is free.
        /// </summary>
        public DeviceOrientation? LockedOrientation { get; private set; }

        public Wrapper GetWrapper() => _wrapper;

        public Rectangle GetWindowBounds() => new Rectangle(Point.Zero, _window_size);

        public void LockScreenOrientation(DeviceOrientation value) => LockedOrientation = value;

        public void UnlockScreenOrientation() => LockedOrientation = null;
    }
}
