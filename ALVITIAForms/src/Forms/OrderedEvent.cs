/*
 * Runs registered handlers one at a time, each awaited before the next. The lowest order runs
 * first, and equal orders run in the sequence they were added. A failing handler is logged and
 * shown in a message box, and the run continues with the next entry. Clear empties the list.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ALVITIA.Standard;

namespace ALVITIA.Forms
{
	/// <summary>
	/// Allows to execute functions in particular order per event (no multithreading).
	/// [For example, this allows other code to declare that it will call this function of another code's event at a particular order.]
	/// </summary>
	public sealed class OrderedEvent : IOrderedEventController
	{
		private readonly IWindowContext _window_context;
		private readonly object _parent;
		private readonly string _name;
		/// <summary>
		/// The index is unique per Add and breaks ties between equal orders.
		/// </summary>
		private ImmutableArray<(int order, int index, Func<Task> action)> _data = ImmutableArray<(int, int, Func<Task>)>.Empty;
		/// <summary>
		/// Starts at 1, so the first Add receives index 2.
		/// </summary>
		private int _index_latest = 1;

		public OrderedEvent(IWindowContext window_context, object parent, string name)
		{
			_window_context = window_context;
			_parent = parent;
			_name = name;
		}

		/// <summary>
		/// Synchronous actions are wrapped as already completed tasks, so both kinds share one
		/// execution path.
		/// </summary>
		public void Add(int order, Action action) => _data = _data.Add((order, Interlocked.Increment(ref _index_latest), () => { action(); return Task.CompletedTask; }));
		public void Add(int order, Func<Task> action) => _data = _data.Add((order, Interlocked.Increment(ref _index_latest), action));

		async Task IOrderedEventController.ExecuteAsync()
		{
			Log.Information($"{this}: Execute...");
			// Executed entries are tracked by index rather than by position, because _data can
			// change while handlers run.
			var indices_executed = new System.Collections.Generic.List<int>();
			var i = 0;
			// Re-evaluated against the current _data on each pass. For example, with orders 10 and
			// 20, if order 10 adds an entry of order 5, that entry runs next, before 20.
			while (_data.Any(o => !indices_executed.Contains(o.index)))
			{
				var current_entry = _data.Where(o => !indices_executed.Contains(o.index)).OrderBy(o => o.order).ThenBy(o => o.index).First();
				var n = _data.Length;
				indices_executed.Add(current_entry.index);
				try
				{
					Log.Information($"{this}: Execute {i} of {n} (order {current_entry.order}, index {current_entry.index}).");
					await current_entry.action?.Invoke();
				}
				catch (Exception ex)
				{
					Log.Fatal($"{this}: Error while executing {i} of {n} (order {current_entry.order}): {ex}");
					Dialogs.OpenMessageBox(_window_context, $"{this}: Error while executing {i} of {n} (order {current_entry.order}, index {current_entry.index}): {ex}");
				}
				i++;
			}
			Log.Information($"{this}: Done.");
		}

		void IOrderedEventController.Clear() => _data = _data.Clear();

		public override string ToString() => $"Event {_name} of {_parent}";
	}
}
