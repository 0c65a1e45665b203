using System.Diagnostics;

namespace ALVITIA.Standard
{
    /// <summary>
    /// Times a step of the start-up: Start names it (the class and a step name), the next Stop on
    /// the same thread ends it and writes its duration to the benchmark log. Steps may nest.
    /// </summary>
    public static class Watcher
    {
        [ThreadStatic]
        private static Stack<(string name, long started)> _running;

        public static void Start(Type owner, string step)
        {
            (_running ??= new Stack<(string, long)>()).Push(($"{owner?.Name}.{step}", Stopwatch.GetTimestamp()));
        }

        /// <summary>
        /// Ends the latest step this thread started; without one it does nothing.
        /// </summary>
        public static void Stop()
        {
            if (_running == null || _running.Count == 0)
            {
                return;
            }
            var (name, started) = _running.Pop();
            var elapsed = Stopwatch.GetElapsedTime(started);
            Log.Benchmark($"Watcher: {name} took {elapsed.TotalMilliseconds:0} ms");
        }
    }
}
