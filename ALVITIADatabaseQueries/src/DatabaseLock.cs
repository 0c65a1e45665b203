/*
 * Runs work on one shared, lazily created InvokableThread named "DatabaseThread", so callers on
 * any thread can have an action executed there, either blocking or awaited. Each of the four
 * overloads first ensures the thread exists and runs the action inline when no invoke is required.
 * Otherwise it hands the thread a wrapper that logs, catches any exception and stores the result
 * in captured locals. After the wait returns, the caller rethrows the captured exception on its
 * own thread or returns the result. A process-wide counter tags each call so its start and stop
 * log lines can be paired.
 */
using ALVITIA.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ALVITIA.DatabaseQueries
{
	/// <summary>
	/// Zum Synchronisieren von mehreren Threads auf einem Objekt.
	/// en.wikipedia.org/wiki/Mutual_exclusion
	/// </summary>
	public static class DatabaseLock
	{
		/// <summary>
		/// Null until the first WaitForInvoke call; _ensureInitialized creates it once and every
		/// overload shares it.
		/// </summary>
		private static Standard.InvokableThread _thread;
		public static readonly Standard.IMutex DatabaseMutex = new Standard.LazyMutex("database_access", false);
		/// <summary>
		/// Guards only the creation of _thread.
		/// </summary>
		private static readonly object _thread_lock = new object();
		/// <summary>
		/// Last invoke id handed out; it is incremented atomically, so concurrent calls get
		/// distinct numbers, e.g. the first call gets 1 and the next gets 2.
		/// </summary>
		private static long _invoke_id_max;

		/// <summary>
		/// Double-checked creation: the outer check skips the lock once the thread exists, and the
		/// inner check stops two racing callers from each creating a thread.
		/// </summary>
		private static void _ensureInitialized()
		{
			if (_thread == null)
			{
				lock (_thread_lock)
				{
					if (_thread == null)
					{
						_thread = new Standard.InvokableThread(null, "DatabaseThread");
					}
				}
			}
		}

		/// <summary>
		/// Liefert TRUE, wenn der aktuelle Thread der Datenbank-Thread ist.
		/// </summary>
		public static bool IsDatabaseThread
		{
			// False before any WaitForInvoke call has created the thread, whichever thread asks.
			get { return _thread != null && !_thread.IsInvokeRequired; }
		}

		/// <summary>
		/// Defaults to true, so each dispatched call writes four information lines: start and stop
		/// on the caller side and on the database thread.
		/// </summary>
		public static bool IsDebugEnabled { get; set; } = true;

		/// <summary>
		/// Führt die gegebene Action auf dem Datenbank-Thread aus und wartet auf das Ergebnis (blockierend).
		/// </summary>
		/// <param name="action"></param>
		public static void WaitForInvoke(Action action)
		{
			// The id is taken even when the action then runs inline and nothing is logged.
			var invoke_id = Interlocked.Increment(ref _invoke_id_max);

			_ensureInitialized();
			// When no invoke is required, the action runs directly on the current thread, with no
			// logging and with its exceptions propagating directly to the caller.
			if (!_thread.IsInvokeRequired)
			{
				action.Invoke();
				return;
			}

			if (IsDebugEnabled)
			{
				Log.Information($"{nameof(WaitForInvoke)}: invoke #{invoke_id}: start invoke: without return value, synchronously");
			}
			// The wrapper writes this on the database thread and the caller reads it after the
			// wait returns, so a failure travels back to the calling thread.
			Exception ex_catched = null;
			_thread.WaitForInvoke(() =>
			{
				if (IsDebugEnabled)
				{
					Log.Information($"{nameof(WaitForInvoke)}: invoke #{invoke_id}: start on thread: without return value, synchronously");
				}
				try
				{
					action.Invoke();
				}
				catch (Exception ex)
				{
					// The exception is logged at fatal level and kept, rather than left to escape
					// on the database thread.
					Log.Fatal($"{nameof(DatabaseLock)}: {ex}");
					ex_catched = ex;
				}
				if (IsDebugEnabled)
				{
					Log.Information($"{nameof(WaitForInvoke)}: invoke #{invoke_id}: stop on thread: without return value, synchronously");
				}
			});
			if (IsDebugEnabled)
			{
				Log.Information($"{nameof(WaitForInvoke)}: invoke #{invoke_id}: stop invoke: without return value, synchronously. exception is {(ex_catched != null ? "not null" : "null")}");
			}
			if (ex_catched != null)
			{
				// Rethrown here on the calling thread once the database thread has finished.
				throw ex_catched;
			}
		}

		/// <summary>
		/// Führt die gegebene Action auf dem Datenbank-Thread aus und wartet auf das Ergebnis (non-blockierend).
		/// </summary>
		/// <param name="action"></param>
		public static async Task WaitForInvokeAsync(Action action)
		{
			var invoke_id = Interlocked.Increment(ref _invoke_id_max);

			_ensureInitialized();
			if (!_thread.IsInvokeRequired)
			{
				action.Invoke();
				return;
			}

			if (IsDebugEnabled)
			{
				Log.Information($"{nameof(WaitForInvokeAsync)}: invoke #{invoke_id}: start invoke: without return value, asynchronously");
			}
			Exception ex_catched = null;
			// Awaits instead of blocking; the exception check runs in the continuation after the
			// database thread has finished the wrapper.
			await _thread.WaitForInvokeAsync(() =>
			{
				if (IsDebugEnabled)
				{
					Log.Information($"{nameof(WaitForInvokeAsync)}: invoke #{invoke_id}: start on thread: without return value, asynchronously");
				}
				try
				{
					action.Invoke();
				}
				catch (Exception ex)
				{
					Log.Fatal($"{nameof(DatabaseLock)}: {ex}");
					ex_catched = ex;
				}
				if (IsDebugEnabled)
				{
					Log.Information($"{nameof(WaitForInvokeAsync)}: invoke #{invoke_id}: stop on thread: without return value, asynchronously");
				}
			});
			if (IsDebugEnabled)
			{
				Log.Information($"{nameof(WaitForInvokeAsync)}: invoke #{invoke_id}: stop invoke: without return value, asynchronously. exception is {(ex_catched != null ? "not null" : "null")}");
			}
			if (ex_catched != null)
			{
				throw ex_catched;
			}
		}

		/// <summary>
		/// Führt die gegebene Action auf dem Datenbank-Thread aus und wartet auf das Ergebnis (blockierend).
		/// </summary>
		/// <param name="action"></param>
		public static T WaitForInvoke<T>(Func<T> action)
		{
			T ret;

			var invoke_id = Interlocked.Increment(ref _invoke_id_max);

			_ensureInitialized();
			if (!_thread.IsInvokeRequired)
			{
				return action.Invoke();
			}

			if (IsDebugEnabled)
			{
				Log.Information($"{nameof(WaitForInvoke)}: invoke #{invoke_id}: start invoke: with return value of type {typeof(T).FullName}, synchronously");
			}
			Exception ex_catched = null;
			// Needed because the compiler cannot see that the lambda assigns ret before the final
			// return; if the action throws, ret stays default but is never returned.
			ret = default;
			_thread.WaitForInvoke(()=>
			{
				if (IsDebugEnabled)
				{
					Log.Information($"{nameof(WaitForInvoke)}: invoke #{invoke_id}: start on thread: with return value of type {typeof(T).FullName}, synchronously");
				}
				try
				{
					ret = action.Invoke();
				}
				catch (Exception ex)
				{
					Log.Fatal($"{nameof(DatabaseLock)}: {ex}");
					ex_catched = ex;
				}
				if (IsDebugEnabled)
				{
					Log.Information($"{nameof(WaitForInvoke)}: invoke #{invoke_id}: stop on thread: with return value of type {typeof(T).FullName}, synchronously");
				}
			});
			if (IsDebugEnabled)
			{
				Log.Information($"{nameof(WaitForInvoke)}: invoke #{invoke_id}: stop invoke: with return value of type {typeof(T).FullName}, synchronously. exception is {(ex_catched != null ? "not null" : "null")}");
			}
			if (ex_catched != null)
			{
				throw ex_catched;
			}
			return ret;
		}

		/// <summary>
		/// Führt die gegebene Action auf dem Datenbank-Thread aus und wartet auf das Ergebnis (non-blockierend).
		/// </summary>
		/// <param name="action"></param>
		public static async Task<T> WaitForInvokeAsync<T>(Func<T> action)
		{
			T ret;

			var invoke_id = Interlocked.Increment(ref _invoke_id_max);

			_ensureInitialized();
			// Same inline path as the blocking overload: the result comes back directly as the
			// completed task's value, and an exception from the action faults the returned task.
			if (!_thread.IsInvokeRequired)
			{
				return action.Invoke();
			}

			if (IsDebugEnabled)
			{
				Log.Information($"{nameof(WaitForInvoke)}: invoke #{invoke_id}: start invoke: with return value of type {typeof(T).FullName}, asynchronously");
			}
			Exception ex_catched = null;
			ret = default;
			await _thread.WaitForInvokeAsync(() =>
			{
				if (IsDebugEnabled)
				{
					Log.Information($"{nameof(WaitForInvoke)}: invoke #{invoke_id}: start on thread: with return value of type {typeof(T).FullName}, asynchronously");
				}
				try
				{
					ret = action.Invoke();
				}
				catch (Exception ex)
				{
					Log.Fatal($"{nameof(DatabaseLock)}: {ex}");
					ex_catched = ex;
				}
				if (IsDebugEnabled)
				{
					Log.Information($"{nameof(WaitForInvoke)}: invoke #{invoke_id}: stop on thread: with return value of type {typeof(T).FullName}, asynchronously");
				}
			});
			if (IsDebugEnabled)
			{
				Log.Information($"{nameof(WaitForInvoke)}: invoke #{invoke_id}: stop invoke: with return value of type {typeof(T).FullName}, asynchronously. exception is {(ex_catched != null ? "not null" : "null")}");
			}
			if (ex_catched != null)
			{
				throw ex_catched;
			}
			return ret;
		}
	}
}
