using System.Collections.Concurrent;
using System.Threading;

namespace ALVITIA.Standard
{
    /// <summary>
    /// A dedicated background thread that runs the actions handed to it one after another, in the
    /// order they came (e.g. the database thread).
    /// </summary>
    public sealed class InvokableThread
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private readonly Thread _thread;

        /// <param name="wrapper">The wrapper the thread works for, or null for all.</param>
        /// <param name="name">The thread's name.</param>
        public InvokableThread(global::Wrapper wrapper, string name = null)
        {
            Wrapper = wrapper;
            _thread = new Thread(_loop)
            {
                IsBackground = true,
                Name = name ?? nameof(InvokableThread),
            };
            _thread.Start();
        }

        public global::Wrapper Wrapper { get; }

        /// <summary>
        /// True on every thread but this one.
        /// </summary>
        public bool IsInvokeRequired => Thread.CurrentThread != _thread;

        /// <summary>
        /// Queues the action and returns at once; a failure is logged.
        /// </summary>
        public void QueueInvoke(Action action)
        {
            _queue.Add(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    Log.Fatal($"{_thread.Name}: {ex}");
                }
            });
        }

        /// <summary>
        /// Runs the action on this thread (at once when called on it) and waits; its failure is
        /// rethrown to the caller.
        /// </summary>
        public void WaitForInvoke(Action action)
        {
            if (!IsInvokeRequired)
            {
                action();
                return;
            }
            WaitForInvokeAsync(action).GetAwaiter().GetResult();
        }

        public Task WaitForInvokeAsync(Action action)
        {
            if (!IsInvokeRequired)
            {
                action();
                return Task.CompletedTask;
            }
            var tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            _queue.Add(() =>
            {
                try
                {
                    action();
                    tcs.SetResult(true);
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            });
            return tcs.Task;
        }

        private void _loop()
        {
            foreach (var action in _queue.GetConsumingEnumerable())
                action();
        }
    }
}
