using Xamarin.Forms;

namespace ALVITIA.Tests
{
	/// <summary>
	/// While enabled, records what the user does (touches, page changes) as test steps in the
	/// log, so a UI test can be written from a manual run.
	/// </summary>
	public static class TestRecorder
	{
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

		private static void _add(string step)
		{
			Log.Information("[TEST RECORDER] " + step);
		}
	}
}
