/*
 * Debounces actions per token. Each call schedules an action for a deadline. A call with a token
 * that is already pending replaces both its deadline and its action, so only the last action runs.
 * Each new token gets one background loop that checks the shared dictionary under _lock every 500
 * ms. The loop runs the action once its deadline has passed and then exits. Cancel removes the
 * entry, and the loop ends without running the action on its next check.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ALVITIA.Forms
{
	public static class ScheduledExecution
	{
		public static void Schedule(AbstractScheduledExecutionToken key, Action action)
		{
			_schedule(key, UnixTimestamp.Now + key.Span, action);
		}

		public static void ForceNow(AbstractScheduledExecutionToken key, Action action)
		{
			// For a new token the action runs on the loop's first pass. For a token whose loop is
			// waiting in its delay, it runs on that loop's next check, up to 500 ms later.
			_schedule(key, UnixTimestamp.Now, action);
		}

		public static void _schedule(AbstractScheduledExecutionToken key, UnixTimestamp end, Action action)
		{
			lock (_lock)
			{
				if (_schedules.ContainsKey(key))
				{
					// A loop for this token is already polling and will read the new deadline and
					// action.
					_schedules[key] = (end, action);
				}
				else
				{
					_schedules[key] = (end, action);
					Tasks.Forget(Task.Run(async () => await LoopAsync(key)));
				}
			}
		}

		public static void Cancel(AbstractScheduledExecutionToken key)
		{
			lock (_lock)
			{
				_schedules.Remove(key);
			}
		}

		static readonly Dictionary<AbstractScheduledExecutionToken, (UnixTimestamp end, Action action)> _schedules = new Dictionary<AbstractScheduledExecutionToken, (UnixTimestamp end, Action action)>();
		static readonly object _lock = new object();

		static async Task LoopAsync(AbstractScheduledExecutionToken key)
		{
			Log.RemoveLater($"Starting loop: key = {key}");

			while (true)
			{
				var now = UnixTimestamp.Now;

				lock (_lock)
				{
					if (_schedules.TryGetValue(key, out var t))
					{
						var (end, action) = t;
						if (now >= end)
						{
							Log.RemoveLater($"Ending loop: key = {key}: reached end: {now.FormatInternational()} >= {end.FormatInternational()}");
							_schedules.Remove(key);
							// The action runs while _lock is held, on a thread-pool thread. The
							// entry is removed first, so a Schedule call made by the action for
							// the same key starts a fresh loop.
							action?.Invoke();
							break;
						}
						else
						{
							Log.RemoveLater($"In loop: key = {key}: {now.FormatInternational()} < {end.FormatInternational()}");
						}
					}
					else
					{
						Log.RemoveLater($"Ending loop: key = {key}: not scheduled! canceled?");
						_schedules.Remove(key);
						break;
					}
				}
				// The polling interval sets the precision: an action can run up to about 500 ms
				// after its deadline.
				await Task.Delay(500);
			}
			Log.RemoveLater($"Ended loop: key = {key}");
		}
	}
}
