/*
 * Runs delegates on one worker thread, an InvokableThread that is created lazily. Four methods
 * cover synchronous and asynchronous calls, each with or without a return value, and they all
 * follow the same path. Each call takes an id from a shared counter and switches off background
 * logging for its whole duration. It then logs its start and stop on both the calling side and the
 * worker side. The delegate runs inside a try/catch on the worker, and any exception it throws is
 * rethrown on the calling side once the worker call returns.
 */
using ALVITIA.Standard;
using System;
using System.Threading;
using System.Threading.Tasks;
using ALVITIA.Logging;

namespace ALVITIA.DatabaseQueries
{
  internal static class DatabaseLock_bak
  {
    public static readonly IMutex DatabaseMutex = new LazyMutex("database_access", false);

    #region Dedizierter Thread

    #region Felder

    /// <summary>
    /// Serializes only the creation of the worker in _ensureInitialized; reading the worker field
    /// never takes this lock.
    /// </summary>
    private static readonly object lll_thread_lock_do_not_use_directly = new object();
    private static InvokableThread lll_thread_do_not_use_directly;
    /// <summary>
    /// A counter shared by all four invoke methods. Interlocked.Increment gives each call its own
    /// id (the first call gets 1, the next 2), and the id only tags log lines so that start and
    /// stop entries can be paired.
    /// </summary>
    private static long _invoke_id_max = 0;

    #endregion

    #region Methoden

    /// <summary>
    /// Double-checked creation. The outer check skips the lock once a worker exists. The inner
    /// check stops two threads that both saw null from each creating a worker, which would
    /// overwrite the field.
    /// </summary>
    private static void _ensureInitialized()
    {
      if (lll_thread_do_not_use_directly == null)
      {
        lock (lll_thread_lock_do_not_use_directly)
        {
          if (lll_thread_do_not_use_directly == null)
            lll_thread_do_not_use_directly = new InvokableThread(null);
        }
      }
    }

    #endregion

    #region Eigenschaften

    public static bool IsDatabaseThread
    {
      // Reads the field without calling _ensureInitialized, so before the first invoke no worker
      // thread exists and this getter returns false.
      get { var thread = lll_thread_do_not_use_directly; return thread != null && !thread.IsInvokeRequired; }
    }

    #endregion

    #region Methoden

    public static void WaitForInvoke(Action action)
    {
      // The using scope covers the wait on the worker and ends when the method returns or throws.
      using (Log.LogHandler.DisableBackgroundLogging())
      {
        var invoke_id = Interlocked.Increment(ref _invoke_id_max);
        _ensureInitialized();
        Log.Information($"{nameof(WaitForInvoke)}: invoke #{invoke_id}: start invoke: without return value, synchronously");
        // The delegate's exception is caught inside the lambda so that it doesn't escape on the
        // worker. It is stored here, logged as fatal, and rethrown by the caller below.
        Exception ex_catched = null;
        lll_thread_do_not_use_directly.WaitForInvoke(() =>
        {
          Log.Information($"{nameof(WaitForInvoke)}: invoke #{invoke_id}: start on thread: without return value, synchronously");
          try
          {
            action.Invoke();
          }
          catch (Exception ex)
          {
            Log.Fatal($"{nameof(DatabaseLock_bak)}: {ex}");
            ex_catched = ex;
          }
          Log.Information($"{nameof(WaitForInvoke)}: invoke #{invoke_id}: stop on thread: without return value, synchronously");
        });
        // This line and the check after it read ex_catched, so they rely on the worker call
        // returning only after the lambda has finished.
        Log.Information($"{nameof(WaitForInvoke)}: invoke #{invoke_id}: stop invoke: without return value, synchronously. exception is {(ex_catched != null ? "not null" : "null")}");
        if (ex_catched != null)
          throw ex_catched;
      }
    }

    /// <summary>
    /// Same flow as the synchronous WaitForInvoke, but the worker call is awaited. The log text
    /// uses nameof(WaitForInvoke), so only the word "asynchronously" tells these entries apart.
    /// </summary>
    public static async Task WaitForInvokeAsync(Action action)
    {
      using (Log.LogHandler.DisableBackgroundLogging())
      {
        var invoke_id = Interlocked.Increment(ref _invoke_id_max);
        _ensureInitialized();
        Log.Information($"{nameof(WaitForInvoke)}: invoke #{invoke_id}: start invoke: without return value, asynchronously");
        Exception ex_catched = null;
        await lll_thread_do_not_use_directly.WaitForInvokeAsync(() =>
        {
          Log.Information($"{nameof(WaitForInvoke)}: invoke #{invoke_id}: start on thread: without return value, asynchronously");
          try
          {
            action.Invoke();
          }
          catch (Exception ex)
          {
            Log.Fatal($"{nameof(DatabaseLock_bak)}: {ex}");
            ex_catched = ex;
          }
          Log.Information($"{nameof(WaitForInvoke)}: invoke #{invoke_id}: stop on thread: without return value, asynchronously");
        });
        Log.Information($"{nameof(WaitForInvoke)}: invoke #{invoke_id}: stop invoke: without return value, asynchronously. exception is {(ex_catched != null ? "not null" : "null")}");
        // Because this method is async, the throw faults the returned Task rather than throwing
        // straight out of the call.
        if (ex_catched != null)
          throw ex_catched;
      }
    }

    public static T WaitForInvoke<T>(Func<T> action)
    {
      using (Log.LogHandler.DisableBackgroundLogging())
      {
        var invoke_id = Interlocked.Increment(ref _invoke_id_max);
        _ensureInitialized();
        Log.Information($"{nameof(WaitForInvoke)}: invoke #{invoke_id}: start invoke: with return value of type {typeof(T).FullName}, synchronously");
        Exception ex_catched = null;
        // Stays default(T) if action throws. For a Func<int> that fails, ret remains 0, but the
        // throw below comes first, so that 0 never reaches the caller.
        T ret = default;
        lll_thread_do_not_use_directly.WaitForInvoke(() =>
        {
          Log.Information($"{nameof(WaitForInvoke)}: invoke #{invoke_id}: start on thread: with return value of type {typeof(T).FullName}, synchronously");
          try
          {
            ret = action.Invoke();
          }
          catch (Exception ex)
          {
            Log.Fatal($"{nameof(DatabaseLock_bak)}: {ex}");
            ex_catched = ex;
          }
          Log.Information($"{nameof(WaitForInvoke)}: invoke #{invoke_id}: stop on thread: with return value of type {typeof(T).FullName}, synchronously");
        });
        Log.Information($"{nameof(WaitForInvoke)}: invoke #{invoke_id}: stop invoke: with return value of type {typeof(T).FullName}, synchronously. exception is {(ex_catched != null ? "not null" : "null")}");
        if (ex_catched != null)
          throw ex_catched;
        // Holds the value that the lambda assigned on the worker thread.
        return ret;
      }
    }

    public static async Task<T> WaitForInvokeAsync<T>(Func<T> action)
    {
      using (Log.LogHandler.DisableBackgroundLogging())
      {
        var invoke_id = Interlocked.Increment(ref _invoke_id_max);
        _ensureInitialized();
        Log.Information($"{nameof(WaitForInvoke)}: invoke #{invoke_id}: start invoke: with return value of type {typeof(T).FullName}, asynchronously");
        Exception ex_catched = null;
        T ret = default;
        // The result travels back through the captured ret, and the Task<T> completes with it
        // after this await.
        await lll_thread_do_not_use_directly.WaitForInvokeAsync(() =>
        {
          Log.Information($"{nameof(WaitForInvoke)}: invoke #{invoke_id}: start on thread: with return value of type {typeof(T).FullName}, asynchronously");
          try
          {
            ret = action.Invoke();
          }
          catch (Exception ex)
          {
            Log.Fatal($"{nameof(DatabaseLock_bak)}: {ex}");
            ex_catched = ex;
          }
          Log.Information($"{nameof(WaitForInvoke)}: invoke #{invoke_id}: stop on thread: with return value of type {typeof(T).FullName}, asynchronously");
        });
        Log.Information($"{nameof(WaitForInvoke)}: invoke #{invoke_id}: stop invoke: with return value of type {typeof(T).FullName}, asynchronously. exception is {(ex_catched != null ? "not null" : "null")}");
        if (ex_catched != null)
          throw ex_catched;
        return ret;
      }
    }

    #endregion

    #endregion
  }
}
