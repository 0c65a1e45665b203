using System.Diagnostics;

namespace ALVITIA.Standard
{
    /// <summary>
    /// The current time in Unix microseconds, finer than the clock's own ticks between calls: it
    /// counts on from one reading of the wall clock with the high-resolution stopwatch, and never
    /// gives the same value twice.
    /// </summary>
    public static class HighResolutionTimer
    {
        private static readonly long _start_microseconds = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() * 1000;
        private static readonly Stopwatch _stopwatch = Stopwatch.StartNew();
        private static long _last;

        public static long TimestampMicroseconds
        {
            get
            {
                var now = _start_microseconds + _stopwatch.ElapsedTicks * 1_000_000 / Stopwatch.Frequency;
                long last, next;
                do
                {
                    last = System.Threading.Interlocked.Read(ref _last);
                    next = Math.Max(now, last + 1);
                }
                while (System.Threading.Interlocked.CompareExchange(ref _last, next, last) != last);
                return next;
            }
        }
    }
}
