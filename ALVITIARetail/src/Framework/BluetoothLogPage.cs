/*
 * A page that lists Bluetooth log entries in a scrolling vertical stack, inserting new rows at the
 * top. When it appears, a background loop polls BluetoothLog.GetEntries once a second.
 * Disappearing bumps a generation counter so the loop exits at its next check. A poll changes the
 * list only when the highest entry id differs, and then edits the rows on the main thread.
 */
using System;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.MoreLinq;
using Xamarin.Forms;
using ALVITIA.Forms;

namespace ALVITIA.Framework
{
	public sealed class BluetoothLogPage : BasePageControl, IPermissionsDisable
	{
		private readonly DelegateLayout _layout;
		private readonly ScrollView _scrollview;
		private readonly StackLayout _list;

		/// <summary>
		/// The entries last applied to the list; the worker loop uses it as the baseline for the
		/// next poll.
		/// </summary>
		private ImmutableArray<BluetoothLogEntry> _entries = ImmutableArray <BluetoothLogEntry>.Empty;

		private long _update_generation = 0;

		public BluetoothLogPage(IWindowContext window_context): base(window_context, "#bluetooth log")
		{
			_list = new StackLayout {
				Orientation = StackOrientation.Vertical,				
				Padding = 10.0,
			};

			_scrollview = new ScrollView {
				Content = _list,
			};			

			_layout = new DelegateLayout(window_context, InternalLayoutChildren) {
				Children = { _scrollview },
			};

			Content = _layout;
		}

		private void _updateOnWorkerThread()
		{
			var entries_old = _entries;
			var entries_new = BluetoothLog.GetEntries();

			var max_id_old = entries_old.Select(e => e.Id).MaxBy(i => i);
			var max_id_new = entries_new.Select(e => e.Id).MaxBy(i => i);

			// Only a change in the highest id triggers an update, so entries that change while the
			// maximum stays the same are not redrawn.
			if (max_id_old != max_id_new) {
				_entries = entries_new;

				var min_id_new = entries_new.Select(e => e.Id).MinBy(i => i);

				// The worker waits for the main-thread edit to finish before its next delay, so
				// two edits of the same poll loop never overlap.
				MainThread.Of(_wrapper).WaitForInvokeOnMainThread(() => {
					// remove outdated items
					foreach (var child in _list.Children.ToArray().OfType<BluetoothLogEntryControl>()) {
						// Rows older than the oldest entry still returned are dropped from the
						// list.
						if (child.Entry.Id < min_id_new)
							_list.Children.Remove(child);
					}

					// insert new items at the top
					foreach (var entry in entries_new) {
						// Each new entry goes to index 0. If entries arrive in ascending id order,
						// for example 6 then 7 after an old maximum of 5, row 7 ends up above row
						// 6, giving newest first.
						if (entry.Id > max_id_old) {
							_list.Children.Insert(0, new BluetoothLogEntryControl(_window_context, entry));
						}
					}
				});
			}
		}

		#region -	Layout Templates	-

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal void InternalLayoutChildren(double x, double y, double width, double height)
		{
			_scrollview.Layout(new Rectangle(x, y, width, height));
		}

		#endregion

		protected override void WhenAppearing()
		{
			Log.Debug("WhenAppearing");
			base.WhenAppearing();
		}

		protected override void WhenAppeared()
		{
			Log.Debug("WhenAppeared");
			base.WhenAppeared();

			// The captured generation ties this loop to one appearance. For example, appear gives
			// 1, disappear gives 2 and appear again gives 3; the first loop then sees 3 ≠ 1 and
			// stops.
			var generation = ++_update_generation;

			Tasks.Forget(Task.Run(async () => {
				while (generation == _update_generation) {
					_updateOnWorkerThread();

					await Task.Delay(TimeSpan.FromSeconds(1.0));
				}
			}));
		}

		protected override void WhenDisappearing()
		{
			Log.Debug("WhenDisappearing");
			base.WhenDisappearing();

			// Ends the running poll loop at its next check. An update already under way still
			// completes.
			_update_generation++;
		}

		protected override void WhenDisappeared()
		{
			Log.Debug("WhenDisappeared");
			base.WhenDisappeared();
		}
	}
}
