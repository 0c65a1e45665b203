using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace ALVITIA.Logging
{
    /// <summary>
    /// Times a block (<c>using (new LogScope()) { ... }</c>) and logs it, with the calling
    /// member's name, when it took a frame (16 ms) or longer.
    /// </summary>
    public sealed class LogScope : IDisposable
    {
        public const long SLOW_MILLISECONDS = 16;

        private readonly string _name;
        private readonly Stopwatch _stopwatch = Stopwatch.StartNew();

        public LogScope([CallerMemberName] string name = null)
        {
            _name = name;
        }

        public void Dispose()
        {
            if (_stopwatch.IsRunning)
            {
                _stopwatch.Stop();
                if (_stopwatch.ElapsedMilliseconds >= SLOW_MILLISECONDS)
                {
                    Log.Debug($"{_name}: {_stopwatch.ElapsedMilliseconds} ms");
                }
            }
        }
    }
}
