/*
 * A tappable header for a collapsible group. It is a vertical stack holding a row with the
 * headline label and two expand icons, with an underline beneath the row. A touch release queues a
 * tap on the main thread, and the tap walks up the element tree to the nearest enclosing
 * CollapseGroup and toggles it. The group then calls SetCollapsed back on this header to switch
 * which icon and whether the underline show. The style callbacks give a pressed or hover
 * background, and a rough height estimate serves simplified measuring.
 */
using ALVITIA;
using ALVITIA.Forms;
using System;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms;
using ALVITIA.Forms.Properties;

namespace ALVITIA.Framework
{
	/// <summary>
	/// The header control of a collapsible cell.
	/// It can have different levels, each one with a different indentation, but same
	/// font size.
	/// </summary>
	public class CollapseHeader : StackLayout, ISimplifiedMeasureControl, IStyledControl, ITouchEffectEvents
	{
		// services
		private readonly IWindowContext _window_context;
		private readonly Wrapper _wrapper;

		// child controls
		private readonly FormHeadline _label;
		private readonly IconButton _expandIconMore;
		private readonly IconButton _expandIconLess;
		private readonly BoxView _underline;

		public CollapseHeader(IWindowContext window_context)
		{
			_window_context = window_context;
			_wrapper = window_context.Wrapper;

			// The label, both icons and their row are InputTransparent, so touches fall through to
			// this header's own touch effect instead of being taken by a child.
			_label = new FormHeadline(window_context) {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				InputTransparent = true,
			};

			// The effect is resolved by name and is what invokes the ITouchEffectEvents methods
			// below.
			Effects.Add(Effect.Resolve("ALVITIA.TouchEffect"));

			_expandIconMore = new IconButton(window_context, true) {
				SizeRequest = 20,
				BackgroundColorNormal = Color.Transparent,
				FontIcon = AssetsSyvonex.FONT_ICON_EXPAND_MORE_BLACK,
				InputTransparent = true,
			};

			_expandIconLess = new IconButton(window_context, true) {
				SizeRequest = 20,
				BackgroundColorNormal = Color.Transparent,
				FontIcon = AssetsSyvonex.FONT_ICON_EXPAND_LESS_BLACK,
				InputTransparent = true,
			};

			Orientation = StackOrientation.Vertical;

			_underline = new BoxView {
				Margin = new Thickness(0, 0, 0, 0),
				BackgroundColor = Color.FromHex("#BBBBBB"),
				HeightRequest = 2,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.End
			};

			Children.Add(new StackLayout {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Fill,
				Orientation = StackOrientation.Horizontal,
				InputTransparent = true,
				Children =
				{
					_label,
					_expandIconMore,
					_expandIconLess,
				}
			});

			Children.Add(_underline);

			// Starts in the expanded state: the less-icon shows, while the more-icon and underline
			// stay hidden, matching CollapseGroup's initial value of false.
			SetCollapsed(false);
		}

		#region Style

		public Color GetBackgroundColor(ControlInteractionState state)
		{
			if (state.IsMouseLeftDown)
			{
				return HardcodedStyles.ColorBlockPressed;
			}
			else if (state.IsHovering)
			{
				return HardcodedStyles.ColorBlockHighlight;
			}
			else
			{
				return Color.Transparent;
			}
		}

		public Color GetBorderColor(ControlInteractionState state)
		{
			return Color.Transparent;
		}

		public Color GetTextColor(ControlInteractionState state)
		{
			return Color.Transparent;
		}

		#endregion

		#region Touch event

		/// <summary>
		/// Static, so one lock serializes taps across every header instance; a second quick tap
		/// waits until the first toggle has finished.
		/// </summary>
		static readonly AsyncLock _lockTap = new AsyncLock();
		private async Task _handleTapAsync()
		{
			var collapsegroup = _findParentCollapseGroup();
			if (collapsegroup != null)
			{
				using (await _lockTap.LockAsync())
				{
					// The group toggle changes visibility and recalculates the table, so it is
					// sent back onto the wrapper's main thread while the lock is still held.
					await Task.Run(async () => await MainThread.Of(_wrapper).InvokeOnMainThreadAsync(async () => await collapsegroup.HandleTapAsync()));
				}
			}
		}

		private CollapseGroup _findParentCollapseGroup()
		{
			for (Element e = this; e != null; e = e.Parent)
			{
				if (e is CollapseGroup cg) return cg;
			}
			return null;
		}

		bool ITouchEffectEvents.SendPressed(Point p)
		{
			return true;
		}
		bool ITouchEffectEvents.SendReleased(Point p)
		{
			// Don't block the touch thread.
			MainThread.Of(_wrapper).QueueInvokeOnMainThread(async () => await _handleTapAsync());
			return true;
		}
		bool ITouchEffectEvents.SendCanceled(Point p)
		{
			return true;
		}
		#endregion

		/// <summary>
		/// Set the text in the control.
		/// </summary>
		public string Text
		{
			// A null label text reads as empty, so SimplifiedMeasureHeight always gets a length.
			get { return _label.Text ?? string.Empty; }
			set { _label.Text = value ?? string.Empty; }
		}

		/// <summary>
		/// Set the level in the control.
		/// </summary>
		public int Level
		{
			get { return _label.Level; }
			set { _label.Level = value; }
		}

		public void SetCollapsed(bool v)
		{
			// Collapsed (v true) shows the more-icon and underline and hides the less-icon;
			// expanded does the reverse.
			InteractionScope.IsVisible[_expandIconMore] = v;
			InteractionScope.IsVisible[_expandIconLess] = !v;
			InteractionScope.IsVisible[_underline] = v;
		}


		/// <summary>
		/// See <see cref="ISimplifiedMeasureControl.SimplifiedMeasureHeight"/>.
		/// </summary>
		public double SimplifiedMeasureHeight
		{
			get
			{
				// One 35-unit line per started 35 characters, less 15 per level above 1: 40
				// characters at level 1 gives ceil(1.14)=2, so 70; at level 2 it gives 55; empty
				// text at level 1 gives 0.
				return Math.Ceiling((Text?.Length ?? 0)/35.0)*35.0 - (Level - 1)*15;
			}
		}

		/// <summary>
		/// See <see cref="ISimplifiedMeasureControl.SimplifiedMeasureWidth"/>.
		/// </summary>
		public double SimplifiedMeasureWidth
		{
			get { return 100; }
		}


		#region XAML support
		public void SetTextFromXaml(string value)
		{
			Text = value;
		}
		public void SetLevelFromXaml(int value)
		{
			Level = value;
		}
		#endregion
	}
}
