/*
 * Per-item layout record that stores vertical placement in Dp, height measurement state, and which
 * view holder, if any, currently renders the item.
 */
using ALVITIA;
using Xamarin.Forms;

namespace ALVITIA.Forms {
	public sealed class ItemLayout_CustomRecycler {

		/// <summary>
		/// LastScrollPosition
		/// </summary>
		public int LastScrollPosition;
		public int Top; // In Dp
		public int Bottom; // In Dp
		public int Height; // In Dp
		public Thickness Margin;
		public int Height_Previous;
		public bool HeightIsComputed;

		public bool IsAssigned;
		public bool WasEverAssigned;
		public ViewHolder_CustomRecycler AssignedViewHolder;

		public bool IsCurrentlyVisible;
	}
}
