/*
 * Holds the Wrapper and SkiaHost of one Skia platform instance, a SkiaStats for timing, and a
 * SkiaWindow that starts as a NullSkiaWindow until one is assigned. The static flags are settings
 * shared by the whole process; elsewhere IS_DEBUG gates extra logging and debug drawing.
 */
using System.Collections.Concurrent;
using Xamarin.Forms;

namespace ALVITIA.Skia
{
    public sealed class SkiaPlatform : IFormsPlatform
    {
        private readonly Wrapper _wrapper;
        private readonly SkiaHost _host;
        public Wrapper Wrapper => _wrapper;
        public SkiaHost Host => _host;

        public readonly SkiaStats SkiaStats = new SkiaStats();
        public ISkiaWindow SkiaWindow = new NullSkiaWindow();

        public SkiaPlatform(Wrapper wrapper, SkiaHost host)
        {
            _wrapper = wrapper;
            _host = host;
        }

        // settings
        public static bool IS_DEBUG = false;
        public static bool IS_DIAGNOSTIC = false;
        public static bool USE_NATIVE_SKIA = true;
        public static bool USE_HARDWARE_SKIA = false;
    }
}
