/*
 * Shared frame for the sync status tiles. It owns the icon, an inset box, the fixed height and the
 * normal and pressed colors, and turns touch-effect and button-controller events into a pressed
 * flag plus a click hook. Callers push a QueueState through Update, which defers to the subclass's
 * _update; subclasses set both colors there and then call _updateColors. Measuring always reports
 * 1000 wide by the fixed height, whatever the constraints.
 */
using System;

using Xamarin.Forms;

using ALVITIA;
using ALVITIA.Forms;

namespace ALVITIA.Framework
{
	/* This control has three states:
	 * 
	 * <SyncStateControl1 (#5cb85c) everything synced
	 * seems like everything has been synced.
	 * 
	 * ------------------------------------------------
	 * 
	 * SyncStateControl2 (#FF8800)
	 * waiting for synchronisation to start:
	 * 12 rows
	 * 48 files
	 * 
	 * ______________________________________
	 * SyncStateControl2 (#d9534f)
	 * something seems to be wrong:
	 * 222 rows
	 * 1000 files
	 */

	public abstract class SyncStateControlBase : Layout<View>, ISimplifiedMeasureControl, ITouchEffectEvents
		, Xamarin.Forms.IButtonController
	{
		protected readonly IWindowContext _window_context;

		/// <summary>
		/// This is the height reported when measuring; the subclasses pass 48 or 96.
		/// </summary>
		protected readonly double _fixed_height;

		protected readonly IconControl _icon;

		protected readonly BoxView _boxview;

		bool _isPressed;

		/// <summary>
		/// Subclasses set both colors in _update, and _updateColors chooses between them using
		/// _isPressed.
		/// </summary>
		protected Color BackgroundColorNormal;
		protected Color BackgroundColorPressed;

		protected abstract void _update(QueueState queue_state);

		protected SyncStateControlBase(IWindowContext window_context, double fixed_height)
		{
			_window_context = window_context;
			_fixed_height = fixed_height;

			_icon = new IconControl(window_context)
			{
				SizeRequest = 42,
			};
			_boxview = new BoxView()
			{
				Color = Color.White,
				Margin = 2,
			};

			Children.Add(_icon);

			// Attaches the effect registered under this name; the ITouchEffectEvents members below
			// handle press, release and cancel.
			Effects.Add(Effect.Resolve("ALVITIA.TouchEffect"));
		}

		double ISimplifiedMeasureControl.SimplifiedMeasureWidth => 1000;
		double ISimplifiedMeasureControl.SimplifiedMeasureHeight => _fixed_height;

		protected override SizeRequest OnMeasure (double widthConstraint, double heightConstraint)
		{
			// Both constraints are ignored, so the request is always 1000 by _fixed_height.
			return new SizeRequest (new Size (((ISimplifiedMeasureControl)this).SimplifiedMeasureWidth, ((ISimplifiedMeasureControl)this).SimplifiedMeasureHeight));
		}

		internal void Update(QueueState queue_state)
		{
			_update(queue_state);
		}

		protected string _formatText(QueueState queue_state, string text)
		{
			// Translation happens before the placeholders are filled, so translated texts must
			// keep COUNT_ROWS, COUNT_FILES and COUNT_SHOP_ASSETS exactly as written; with 12 rows,
			// "COUNT_ROWS rows" becomes "12 rows".
			return text.Translate ()
				.Replace ("COUNT_ROWS", string.Format ("{0:0}", queue_state.CountQueuedRows))
				.Replace ("COUNT_FILES", string.Format ("{0:0}", queue_state.CountQueuedFiles))
				.Replace ("COUNT_SHOP_ASSETS", string.Format ("{0:0}", queue_state.CountQueuedShopAssets))
				;
		}

		protected void _updateColors()
		{
			BackgroundColor = _isPressed ? BackgroundColorPressed : BackgroundColorNormal;
		}

		protected virtual void SendPressed() { }
		protected virtual void SendReleased() { }
		protected virtual void SendClicked() { }

		bool ITouchEffectEvents.SendPressed (Point p)
		{
			// The pressed flag is set before recoloring, so the tile switches to the pressed
			// shade.
			_isPressed = true;
			SendPressed ();
			_updateColors();

			return true;
		}

		bool ITouchEffectEvents.SendReleased (Point p)
		{
			_isPressed = false;
			SendReleased ();
			_updateColors();
			// A touch release always counts as a click, and it fires only after the tile has gone
			// back to its normal color.
			SendClicked();

			return true;
		}

		bool ITouchEffectEvents.SendCanceled (Point p)
		{
			// A cancel clears the pressed look without firing a click.
			_isPressed = false;
			_updateColors();

			return false;
		}

		void Xamarin.Forms.IButtonController.SendClicked()
		{
			SendClicked();
		}

		void Xamarin.Forms.IButtonController.SendPressed()
		{
			_isPressed = true;
			SendPressed ();
			_updateColors();
		}

		void Xamarin.Forms.IButtonController.SendReleased()
		{
			// Unlike the touch path, a button-controller release doesn't click; clicks arrive
			// separately through SendClicked.
			_isPressed = false;
			SendReleased ();
			_updateColors();
		}
	}
}
