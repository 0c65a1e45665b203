using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Linq;

namespace ALVITIA.Forms
{
	public struct InhibitedRenderAction
	{
		public string Id;
		public Action ExecuteFunc;
		public long TimeQueued;
		public int Priority;

    
		/// <summary>
		/// A null ExecuteFunc reports was_still_valid false instead of throwing.
		/// </summary>
		internal void Execute(out bool was_still_valid)
		{
			var e = ExecuteFunc;
      
			if(e != null)
			{
				e();
				was_still_valid = true;
			}
			else
			{
				was_still_valid = false;
			}
		}
	}

	/// <summary>
	/// Inhibition is active while any token has an unexpired time; queued actions keep one entry
	/// per id and run later on the UI thread.
	/// </summary>
	public static class RenderInhibitor
	{
		/// <summary>
		/// Values are expiry times on the shared stopwatch, so a token that is never removed still
		/// stops inhibiting once it expires.
		/// </summary>
		private static readonly OptimizedSmallDictionary<long, long> _tokens = new OptimizedSmallDictionary<long, long>();
		private static ImmutableArray<InhibitedRenderAction> _actions = ImmutableArray<InhibitedRenderAction>.Empty;
		private static object _lock = new object();
		private static Stopwatch _sw = Stopwatch.StartNew();

    

		internal static long ElapsedMilliseconds => _sw.ElapsedMilliseconds;
		/// <summary>
		/// Per thread, so only code inside an action run by the step loop sees true.
		/// </summary>
		[ThreadStatic]
		internal static bool IsRunningRightNow = false;
    
    

		public static bool IsInhibited()
		{
			var now = ElapsedMilliseconds;

			return _tokens.Any(
				expiration_time =>
				{
					// A token inhibits only strictly before its expiry time; at equal time it no
					// longer counts.
					if(now < expiration_time)
						return true;

					return false;
				});
		}

		/// <summary>
		/// Use max_duration to be safe in case a token is not removed.
		/// </summary>
		public static void AddToken(long token, TimeSpan max_duration = new TimeSpan())
		{
			var expiration_time = ElapsedMilliseconds;

			// A zero duration means the default, 10000 ms; a value above int range overflows the
			// cast.
			if(max_duration != default(TimeSpan))
				expiration_time += (int) max_duration.TotalMilliseconds;
			else
				expiration_time += 10000;

			lock(_lock)
			{
				_tokens.SetItem(token, expiration_time);
			}
		}

		public static void RemoveToken(long token)
		{
			lock(_lock)
			{
				_tokens.Remove(token);
			}
		}

    
    

		/// <summary>
		/// If not inhibited, execute immediately.
		/// If inhibited, queue with action_id.
		/// </summary>
		/// <param name="action_id">One action is removed before the other is queued.</param>
		public static void ExecuteOrQueue(Wrapper wrapper, string action_id, Action execute_func, int priority = 0)
		{
			// While an action runs, the call also runs at once and then returns.
			if(IsRunningRightNow)
			{
				execute_func();
				return;
			}

			if(IsInhibited())
				Queue(wrapper, action_id, execute_func, priority);
			else
				MainThread.Of(wrapper).WaitForInvokeOnMainThread(execute_func);
		}

		/// <summary>
		/// Always queue with action_id.
		/// </summary>
		/// <param name="action_id">One action is removed before the other is queued.</param>
		public static void Queue(Wrapper wrapper, string action_id, Action execute_func, int priority = 0)
		{
			if(IsRunningRightNow)
			{
				execute_func();
				return;
			}

			RenderInhibitorThread.EnsureStarted(wrapper);
      
			lock(_lock)
			{
				// Replacing any entry with the same id keeps at most one pending action per id,
				// the latest one.
				var actions = _actions.RemoveAll(a => a.Id == action_id);
				_actions = actions.Add(new InhibitedRenderAction
				{
					Id = action_id,
					ExecuteFunc = execute_func,
					TimeQueued = ElapsedMilliseconds,
					Priority = priority
				});
			}
		}

    


		/// <summary>
		/// Returns a snapshot; later queue changes do not alter an array already handed out.
		/// </summary>
		public static ImmutableArray<InhibitedRenderAction> GetActions() => _actions;

		public static bool HasActions() => _actions.Length > 0;

		public static int CountActions() => _actions.Length;

    

		public static bool IsActionStillValid(string id) => _actions.Any(a => a.Id == id);

    

		/// <summary>
		/// Returns the action that was queued under the id (default when there was none).
		/// </summary>
		public static InhibitedRenderAction RemoveAction(string id, bool verbose)
		{
			lock(_lock)
			{
				var removed = _actions.FirstOrDefault(a => a.Id == id);
				var count_before = _actions.Length;
        
        
				_actions = _actions.RemoveAll(a => a.Id == id);
        
        
				var count_after = _actions.Length;
        
				if(count_before == count_after)
				{
					if(verbose)
					{
						Log.Warning($"Action {id} not found. There are {count_after} queued actions: {_actions.Join(",")}");
					}
				}

				return removed;
			}
		}
	}
}
