/*
 * Collects named startup milestones with the time elapsed since the entry point. It logs each one
 * and, once, a summary. Nothing is recorded until DurationSinceEntrypointFunc is assigned. Finish
 * adds a final "finished" milestone, then logs the total time and the whole list as Base64-encoded
 * UTF-8.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ALVITIA.Forms
{
	public static class StartupPerformance
	{
		public static Func<TimeSpan> DurationSinceEntrypointFunc;

		static List<(TimeSpan time, string name)> _list = new List<(TimeSpan time, string name)>();

		public static string GetString()
		{
			// Times are truncated to whole milliseconds. Two entries give, for example, "120 ms:
			// splash \n340 ms: finished".
			return _list.Select(o => $"{(long)o.time.TotalMilliseconds} ms: {o.name}").Join(" \n");
		}

		public static void Add(string title)
		{
			if (DurationSinceEntrypointFunc != null)
			{
				var duration = DurationSinceEntrypointFunc();
				_list.Add((duration, title));
				Log.Information($"{title}. milliseconds since entrypoint: {duration.TotalMilliseconds}");
			}
		}

		static bool _is_finished;

		public static void Finish()
		{
			// The flag makes only the first call after the function is set produce the summary.
			// Milestones added later are still logged but never summarized.
			if ((DurationSinceEntrypointFunc != null) && !_is_finished)
			{
				_is_finished = true;
				Add("finished");
				var duration = DurationSinceEntrypointFunc();
				Log.State($"performance startup duration: {(int)duration.TotalMilliseconds}");
				Log.State($"performance startup log: {Convert.ToBase64String(Encoding.UTF8.GetBytes(GetString()))}");
			}
		}
	}
}
