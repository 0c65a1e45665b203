using System.Collections.Generic;
using System.Collections.Immutable;
using Xamarin.Forms;

namespace ALVITIA.Tests
{
	/// <summary>
	/// While enabled, records what the user does (touches, page changes) as test steps, so a UI
	/// test can be written from a manual run.
	/// </summary>
	public static class TestRecorder
	{
		private static readonly object _lock = new object();
		private static readonly List<string> _steps = new List<string>();

		public static bool IsEnabled { get; set; }

		public static void LogTouch(Element element)
		{
			element.FixAutomationId();
			_add($"touch {element.GetType().Name} '{element.AutomationId}'");
		}

		public static void LogPageNavigation(Element page)
		{
			_add($"navigate {page.GetType().Name}");
		}

		public static ImmutableArray<string> GetSteps()
		{
			lock (_lock)
			{
				return _steps.ToImmutableArray();
			}
		}

		private static void _add(string step)
		{
			lock (_lock)
			{
				_steps.Add(step);
			}
			Log.Information("[TEST RECORDER] " + step);
		}
	}
}
