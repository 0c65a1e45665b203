using System;
using System.Collections.Concurrent;
using System.Threading;
using Log = ALVITIA.Logging.Log;

namespace ALVITIA.PlatformConsole
{
    /// <summary>
    /// The main (UI) thread of the console platform: one thread runs a loop over queued actions,
    /// with a synchronization context that posts back into the loop, so an <c>await</c> begun on
    /// it continues on it, as on a phone's UI thread.
    /// </summary>
    public static class ConsoleMainThread
    {
        private static readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private static int _thread_id;

        /// <summary>
        /// True on any thread but the loop's (and on every thread before the loop runs).
        /// </summary>
        public static bool IsInvokeRequired => Environment.CurrentManagedThreadId != Volatile.Read(ref _thread_id);

        public static bool IsRunning => Volatile.Read(ref _thread_id) != 0;

        public static void BeginInvokeOnMainThread(Action action)
        {
            if (action != null)
                _queue.Add(action);
        }

        /// <summary>
        /// Runs the loop on the calling thread until <see cref="Stop"/>; actions queued before it
        /// began run first.
        /// </summary>
        public static void Run()
        {
            if (Interlocked.CompareExchange(ref _thread_id, Environment.CurrentManagedThreadId, 0) != 0)
                throw new InvalidOperationException("The main thread loop runs already.");
            SynchronizationContext.SetSynchronizationContext(new LoopSynchronizationContext());
            try
            {
                foreach (var action in _queue.GetConsumingEnumerable())
                {
                    try
                    {
                        action();
                    }
                    catch (Exception ex)
                    {
                        Log.Fatal(ex);
                    }
                }
            }
            finally
            {
                Volatile.Write(ref _thread_id, 0);
            }
        }

        /// <summary>
        /// Runs the loop on a thread of its own (for a host whose own thread is taken, e.g. a test);
        /// returns once the loop runs.
        /// </summary>
        public static void StartThread()
        {
            lock (_queue)
            {
                if (IsRunning)
                    return;
                var thread = new Thread(Run) { IsBackground = true, Name = "MainThread" };
                thread.Start();
                SpinWait.SpinUntil(() => IsRunning);
            }
        }

        /// <summary>
        /// Ends the loop after the actions queued so far.
        /// </summary>
        public static void Stop()
        {
            _queue.CompleteAdding();
        }

        private sealed class LoopSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                BeginInvokeOnMainThread(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (!IsInvokeRequired)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    Exception error = null;
                    BeginInvokeOnMainThread(() =>
                    {
                        try
                        {
                            d(state);
                        }
                        catch (Exception ex)
                        {
                            error = ex;
                        }
                        finally
                        {
                            done.Set();
                        }
                    });
                    done.Wait();
                    if (error != null)
                        throw error;
                }
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
