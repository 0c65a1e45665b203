/*
 * Holds one locked database connection and hands it out to waiters only once it is marked ready.
 * Callers that ask early get a task that completes when SetReady runs. Callers after that get an
 * already-completed task. One static lock, shared by every entry, guards the ready flag and the
 * waiter list, so no waiter can be added after SetReady has completed the list.
 */
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.DatabaseQueries;
using ALVITIA.Logging;
using ALVITIA.Standard;

namespace ALVITIA.Framework
{
    internal sealed class LockedInternalConnectionEntry
    {
        private readonly static object _lock_is_ready = new object();
        private readonly LockedInternalConnection _internal_connection;

        /// <summary>
        /// This is set only under the lock and only after every waiter has been completed. It is
        /// read without the lock on the fast paths.
        /// </summary>
        private bool _is_ready;
        private readonly AtomicArray<TaskCompletionSource<LockedInternalConnection>> _tcses = new AtomicArray<TaskCompletionSource<LockedInternalConnection>>();

        internal LockedInternalConnectionEntry(LockedInternalConnection internal_connection)
        {
            _internal_connection = internal_connection;
        }

        internal bool IsReady()
        {
            return _is_ready;
        }

        internal void SetReady()
        {
            lock (_lock_is_ready)
            {
                Log.Information($"Mark database connection as ready... ({_tcses.Length} waiting)");
                // Waiters are completed while the lock is held. Their continuations run
                // asynchronously, so none of them runs on this thread before _is_ready is set.
                foreach (var (i, tcs) in _tcses.Select((o, i) => (i, o)))
                {
                    Log.Information($"Mark waiter {i} as ready...");
                    tcs.SetResult(_internal_connection);
                }
                _is_ready = true;
                Log.Information("Marked database connection as ready!");
            }
        }

        /// <summary>
        /// Returns the connection even before SetReady, for callers that do not need to wait.
        /// </summary>
        internal LockedInternalConnection GetPossiblyUnreadyInternalConnection() => _internal_connection;

        internal Task<LockedInternalConnection> GetReadyInternalConnectionAsync()
        {
            // This is a fast path without locking. The check is repeated under the lock because
            // SetReady may run between this read and taking the lock, and a waiter added after
            // that point would never be completed.
            if (_is_ready)
            {
                return Task.FromResult(_internal_connection);
            }
            else
            {
                lock (_lock_is_ready)
                {
                    if (_is_ready)
                    {
                        return Task.FromResult(_internal_connection);
                    }
                    else
                    {
                        // Taken before adding, so the first waiter logs as 0 and the second as 1.
                        var waiter_id = _tcses.Length;
                        Log.Information($"Wait until database connection is ready (waiter {waiter_id})...");
                        var tcs = new TaskCompletionSource<LockedInternalConnection>(TaskCreationOptions.RunContinuationsAsynchronously);
                        _tcses.Add(tcs);
                        return WaitForResult();
                        async Task<LockedInternalConnection> WaitForResult()
                        {
                            var ret = await tcs.Task;
                            Log.Information($"Waiting finished, database connection is ready (waiter {waiter_id})!");
                            return ret;
                        }
                    }
                }
            }
        }
    }
}
