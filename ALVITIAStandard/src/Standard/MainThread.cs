using System.Runtime.CompilerServices;
using System.Threading;
using ALVITIA.Logging;

namespace ALVITIA.Standard
{
    /// <summary>
    /// Runs work on the UI (main) thread of a wrapper. The platform sets
    /// <see cref="PlatformIsMainThread"/> and <see cref="PlatformBeginInvokeOnMainThread"/>; until
    /// then the thread that first touched this class counts as the main thread and queued work runs
    /// on the thread pool.
    /// </summary>
    public sealed class MainThread
    {
        private static readonly ConditionalWeakTable<global::Wrapper, MainThread> _instances = new ConditionalWeakTable<global::Wrapper, MainThread>();
        private static readonly int _first_thread_id = Environment.CurrentManagedThreadId;

        /// <summary>
        /// Tells whether the calling thread is the wrapper's main thread.
        /// </summary>
        public static Func<global::Wrapper, bool> PlatformIsMainThread { get; set; }

        /// <summary>
        /// Queues an action on the wrapper's main thread without waiting for it.
        /// </summary>
        public static Action<global::Wrapper, Action> PlatformBeginInvokeOnMainThread { get; set; }

        private readonly global::Wrapper _wrapper;

        private MainThread(global::Wrapper wrapper)
        {
            _wrapper = wrapper;
        }

        public static MainThread Of(global::Wrapper wrapper)
        {
            return _instances.GetValue(wrapper, w => new MainThread(w));
        }

        public bool IsMainThread
        {
            get
            {
                var is_main = PlatformIsMainThread;
                return is_main != null ? is_main(_wrapper) : Environment.CurrentManagedThreadId == _first_thread_id;
            }
        }

        public bool IsInvokeRequired => !IsMainThread;

        /// <summary>
        /// Always queues the action, also when called on the main thread.
        /// </summary>
        public void QueueInvokeOnMainThread(Action action)
        {
            var begin = PlatformBeginInvokeOnMainThread;
            Action guarded = () =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    Log.Fatal(ex);
                }
            };
            if (begin != null)
                begin(_wrapper, guarded);
            else
                ThreadPool.QueueUserWorkItem(_ => guarded());
        }

        public void QueueInvokeOnMainThread(Func<Task> action)
        {
            QueueInvokeOnMainThread(() => Tasks.Forget(action()));
        }

        /// <summary>
        /// Runs the action at once on the main thread, else queues it; does not wait.
        /// </summary>
        public void BeginInvokeOnMainThread(Action action)
        {
            if (IsMainThread)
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
            else
            {
                QueueInvokeOnMainThread(action);
            }
        }

        public void BeginInvokeOnMainThread(Func<Task> action)
        {
            BeginInvokeOnMainThread(() => Tasks.Forget(action()));
        }

        /// <summary>
        /// Runs the action on the main thread and blocks until it is done; its exception is
        /// rethrown to the caller.
        /// </summary>
        public void WaitForInvokeOnMainThread(Action action)
        {
            if (IsMainThread)
            {
                action();
                return;
            }
            InvokeOnMainThreadAsync(action).GetAwaiter().GetResult();
        }

        public Task InvokeOnMainThreadAsync(Action action)
        {
            return InvokeOnMainThreadAsync<bool>(() =>
            {
                action();
                return true;
            });
        }

        public Task<T> InvokeOnMainThreadAsync<T>(Func<T> func)
        {
            if (IsMainThread)
            {
                try
                {
                    return Task.FromResult(func());
                }
                catch (Exception ex)
                {
                    return Task.FromException<T>(ex);
                }
            }

            var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            _queueRaw(() =>
            {
                try
                {
                    tcs.SetResult(func());
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            });
            return tcs.Task;
        }

        public Task InvokeOnMainThreadAsync(Func<Task> func)
        {
            return InvokeOnMainThreadAsync<bool>(async () =>
            {
                await func();
                return true;
            });
        }

        public Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> func)
        {
            return InvokeOnMainThreadAsync<Task<T>>(func).Unwrap();
        }

        private void _queueRaw(Action action)
        {
            var begin = PlatformBeginInvokeOnMainThread;
            if (begin != null)
                begin(_wrapper, action);
            else
                ThreadPool.QueueUserWorkItem(_ => action());
        }
    }
}
