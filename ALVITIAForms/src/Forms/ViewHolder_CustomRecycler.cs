/*
 * Holds a reusable view together with its current item and layout. Recycle breaks the two-way link
 * with the layout and clears binding state, so the holder can serve another item.
 */
using System.Threading;
using Xamarin.Forms;

namespace ALVITIA.Forms {
	public sealed class ViewHolder_CustomRecycler {
		static long _max_id;
		public readonly long Id;

		public Item AssignedItem;
		public bool IsInViewTree;
		public ItemLayout_CustomRecycler AssignedItemLayout;

		public DataTemplate Template;
		public View View;

		public ViewHolder_CustomRecycler () {
			// Interlocked.Increment gives each instance a distinct Id even when holders are
			// constructed on several threads.
			this.Id = Interlocked.Increment (ref _max_id);
		}

		internal void Recycle () {
			var layout = this.AssignedItemLayout;
			if (layout != null) {
				layout.AssignedViewHolder = null;
				layout.IsAssigned = false;

				// Important. We want the next person to re-measure this layout.				
				layout.HeightIsComputed = false;
				layout.Height_Previous = -1;
			}
			this.AssignedItem = null;
			this.AssignedItemLayout = null;
			this.View.BindingContext = null;
			RenderInhibitor.RemoveAction (View.Id + "_BindingContext", false);
			RenderInhibitor.RemoveAction (View.Id + "_Height", false);
		}
	}
}
