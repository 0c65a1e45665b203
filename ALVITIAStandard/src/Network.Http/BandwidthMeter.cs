using System.Collections.Immutable;

namespace ALVITIA.Network.Http
{
    /// <summary>
    /// Counts transferred bytes per second and keeps the rates of the last minute.
    /// </summary>
    public sealed class BandwidthMeter
    {
        private const int _history_seconds = 60;

        private readonly object _lock = new object();
        private ImmutableArray<BandwidthSavedRate> _history = ImmutableArray<BandwidthSavedRate>.Empty;
        private long _current_second;
        private long _current_bytes;

        public void Add(long bytes)
        {
            lock (_lock)
            {
                _roll(DateTime.UtcNow);
                _current_bytes += bytes;
            }
        }

        /// <summary>
        /// Bytes per second of the last full second.
        /// </summary>
        public double GetCurrentRate()
        {
            lock (_lock)
            {
                _roll(DateTime.UtcNow);
                return _history.Length > 0 && _history[_history.Length - 1].Time >= DateTime.UtcNow.AddSeconds(-2) ? _history[_history.Length - 1].BytesPerSecond : 0;
            }
        }

        /// <summary>
        /// The rates of the seconds of the last minute that had traffic, oldest first.
        /// </summary>
        public ImmutableArray<BandwidthSavedRate> GetRateHistory()
        {
            lock (_lock)
            {
                _roll(DateTime.UtcNow);
                return _history;
            }
        }

        private void _roll(DateTime now)
        {
            var second = now.Ticks / TimeSpan.TicksPerSecond;
            if (second == _current_second)
                return;
            if (_current_bytes > 0)
                _history = _history.Add(new BandwidthSavedRate(new DateTime(_current_second * TimeSpan.TicksPerSecond, DateTimeKind.Utc), _current_bytes));
            _history = _history.RemoveAll(r => r.Time < now.AddSeconds(-_history_seconds));
            _current_second = second;
            _current_bytes = 0;
        }
    }
}
