using System;
using System.Threading;

namespace ALVITIA.Standard
{
    /// <summary>
    /// Throttles a stream of actions: while started, once every Delay it runs the action queued
    /// last (earlier ones queued in the same interval are dropped) on the main thread. Stop keeps
    /// the queued action until the next Start.
    /// </summary>
    public sealed class TimerLoop
    {
        private readonly object _lock = new object();
        private Action _pending;
        private Timer _timer;

        public TimerLoop(TimeSpan delay)
        {
            Delay = delay;
        }

        public TimeSpan Delay { get; set; }

        public bool IsRunning
        {
            get { lock (_lock) return _timer != null; }
        }

        public void QueueSingleAction(Action action)
        {
            lock (_lock)
                _pending = action;
        }

        public void Start()
        {
            lock (_lock)
            {
                if (_timer != null)
                    return;
                _timer = new Timer(_tick, null, Delay, Timeout.InfiniteTimeSpan);
            }
        }

        public void Stop()
        {
            lock (_lock)
            {
                _timer?.Dispose();
                _timer = null;
            }
        }

        private void _tick(object state)
        {
            Action action;
            lock (_lock)
            {
                if (_timer == null)
                    return;
                action = _pending;
                _pending = null;
                _timer.Change(Delay, Timeout.InfiniteTimeSpan);
            }
            if (action != null)
                Xamarin.Forms.Device.BeginInvokeOnMainThread(action);
        }
    }
}
