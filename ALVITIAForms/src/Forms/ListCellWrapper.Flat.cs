/*
 * Wraps an item's view in a tappable container that forwards taps to the owning list by item index
 * and supplies colours for each interaction state. Views implementing IIntangibleControl get no
 * pressed or hover background.
 */
using System;

namespace ALVITIA.Forms {
	public class ListCellWrapper_Flat: Xamarin.Forms.ContentView, IStyledControl {
		readonly IListControl _listview;
		readonly Item _item;
		readonly Xamarin.Forms.View _view;
		readonly bool _intangible;

		public Item Item {
			get { return this._item; }
		}

		public Xamarin.Forms.View View {
			get { return this._view; }
		}
		public int Index {
			get { return this._item.Index; }
		}

		public ListCellWrapper_Flat (IListControl listview, Item item, Xamarin.Forms.View view) {
			this._listview = listview;
			this._item = item;
			this._view = view;
			this._intangible = (view is IIntangibleControl);

			this.Content = view;
			// The tap command goes through SendTapped, so an exception from the list's handler is
			// logged as fatal instead of propagating out of the gesture.
			this.GestureRecognizers.Add (new Xamarin.Forms.TapGestureRecognizer { 
				Command = new Xamarin.Forms.Command (() => this.SendTapped ())
			});
		}

		public Xamarin.Forms.Color GetBackgroundColor (ControlInteractionState state) {
			if (!this._intangible) {
				// Pressed takes precedence over hovering; when neither holds, or the view is
				// intangible, the background stays transparent.
				if (state.IsMouseLeftDown) {
					return HardcodedStyles.ColorBlockPressed;
				} else if (state.IsHovering) {
					return HardcodedStyles.ColorBlockHighlight;
				}
			}
			return Xamarin.Forms.Color.Transparent;
		}

		public Xamarin.Forms.Color GetBorderColor (ControlInteractionState state) {
			return Xamarin.Forms.Color.Transparent;
		}
	
		public Xamarin.Forms.Color GetTextColor (ControlInteractionState state) {
			return Xamarin.Forms.Color.Transparent;
		}

		public void SendTapped () {
			try {
				this._listview.SendIndexTapped (this.Index);
			} catch (Exception ex) {
				Log.Fatal (ex);
			}
		}
	}
}
