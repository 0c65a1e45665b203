using System.Collections.Concurrent;
using System.Threading;

namespace ALVITIA.Logging
{
    /// <summary>
    /// Runs bookkeeping work (usage statistics, log storage) in order on one background thread, so
    /// the caller (often the main thread) does not wait for it. A failing action is logged and the
    /// queue goes on.
    /// </summary>
    public static class QueuedLogStorage
    {
        private static readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private static readonly object _lock = new object();
        private static Thread _thread;

        public static void Enqueue(Action action)
        {
            if (action == null)
                return;
            lock (_lock)
            {
                if (_thread == null)
                {
                    _thread = new Thread(_run) { IsBackground = true, Name = nameof(QueuedLogStorage) };
                    _thread.Start();
                }
            }
            _queue.Add(action);
        }

        private static void _run()
        {
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Log.Error(e, nameof(QueuedLogStorage));
                }
            }
        }
    }
}
