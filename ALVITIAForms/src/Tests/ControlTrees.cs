using System.Runtime.CompilerServices;
using ALVITIA.Forms;

namespace ALVITIA.Tests
{
	/// <summary>
	/// The control tree of each window, built when asked for and kept until the visual tree of
	/// any window changes.
	/// </summary>
	public static class ControlTrees
	{
		private static readonly object _lock = new object();
		private static ConditionalWeakTable<IWindowContext, ControlTree> _trees = new ConditionalWeakTable<IWindowContext, ControlTree>();

		public static ControlTree Get(IWindowContext window_context)
		{
			lock (_lock)
			{
				return _trees.GetValue(window_context, w => new ControlTree(w));
			}
		}

		public static void ScheduleInvalidation()
		{
			lock (_lock)
			{
				_trees = new ConditionalWeakTable<IWindowContext, ControlTree>();
			}
		}
	}
}
