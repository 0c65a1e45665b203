/*
 * Raises ReachedBottom when the list reports that its last item is appearing, or when a caller
 * invokes SendReachedBottom directly, so consumers can react to the end of the list.
 */
using System;
using Xamarin.Forms;

namespace ALVITIA.Forms {
	public sealed class InfiniteListControl: ListBaseControl {
		public static bool IsInfiniteScrollingSupported {
			get { return true; }
		}

		public InfiniteListControl (IWindowContext window_context): base (window_context) {
			this._impl.ItemAppearingCommand = new Command<ItemVisibilityEventArgs> (
				e => this._onItemAppearing (e)
			);
		}

		private void _onItemAppearing (ItemVisibilityEventArgs e) {
			var items = this._impl.GetItems ();
			// Either test is enough: in a 10-item list, an appearing index of 9 or higher matches,
			// as does an appearing object equal to the last element's Payload.
			if (items != null && (e.ItemIndex >= items.Count -1 || e.Item == items[items.Count - 1].Payload)) {				
				this.ReachedBottom?.Invoke (this, e);
			}
		}

		public void SendReachedBottom () {
			this.ReachedBottom?.Invoke (this, EventArgs.Empty);
		}

		public event EventHandler ReachedBottom;
	}
}
