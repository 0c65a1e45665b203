using System;
using System.Threading;

namespace ALVITIA.Logging
{
    /// <summary>
    /// Records in <see cref="SleepWakeStatus"/> every few seconds that a named part of the app runs,
    /// and logs when the device slept in between (a tick came much later than due).
    /// </summary>
    public sealed class SleepWakeStatusThread
    {
        public static readonly TimeSpan Interval = TimeSpan.FromSeconds(10);

        private readonly string _name;
        private readonly Timer _timer;
        private DateTime _last_tick;

        private SleepWakeStatusThread(string name)
        {
            _name = name;
            _last_tick = DateTime.UtcNow;
            SleepWakeStatus.Record(name);
            _timer = new Timer(_ => _tick(), null, Interval, Interval);
        }

        public static SleepWakeStatusThread Start(string name) => new SleepWakeStatusThread(name);

        private void _tick()
        {
            var now = DateTime.UtcNow;
            var gap = now - _last_tick;
            _last_tick = now;
            // A tick more than twice as late as due means the device slept meanwhile.
            if (gap > Interval + Interval)
                Log.Information($"{_name}: woke up after {gap.TotalSeconds:0} s");
            SleepWakeStatus.Record(_name);
        }

        public void Stop()
        {
            _timer.Dispose();
            SleepWakeStatus.Record(_name);
        }
    }
}
