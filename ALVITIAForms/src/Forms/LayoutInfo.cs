using Xamarin.Forms;

namespace ALVITIA.Forms {
	/// <summary>
	/// Represents a value used by the layout manager. The value can be either absolute or relative.
	/// </summary>
	public struct LayoutLength {
		/// <summary>
		/// The value
		/// </summary>
		public double Value;
		/// <summary>
		/// The kind of value represented where:
		/// Absolute is the number of points (independent of device)
		/// Relative is a percentage expressed in the range [0 1]
		/// </summary>
		public LayoutLengthUnit Unit;

		/// <summary>
		/// Returns absolulte length
		/// </summary>
		internal double GetAbsolute (double parent_value) {
			// Relative values multiply the parent length, so 0.5 of a 300 parent is 150; absolute
			// values pass through unchanged whatever the parent is.
			if (Unit == LayoutLengthUnit.Relative) {
				return Value * parent_value;
			} else {
				return Value;
			}
		}

		/// <summary>
		/// Creates a new relative value
		/// </summary>
		public static LayoutLength Relative (double value) {
			return new LayoutLength{ Value=value, Unit=LayoutLengthUnit.Relative };
		}

		/// <summary>
		/// Creates a new absolute value
		/// </summary>
		public static LayoutLength Absolute (double value) {
			return new LayoutLength{ Value=value, Unit=LayoutLengthUnit.Absolute };
		}
	}

	/// <summary>
	/// Describes where one child view sits inside a parent rectangle; all four lengths are resolved
	/// against the parent size passed to ApplyTo.
	/// </summary>
	public struct LayoutInfo {
		/// <summary>
		/// Indicates that the view must be placed outside of the visible area.
		/// </summary>
		public bool Offscreen;

		/// <summary>
		/// The horizontal offset of the left edge of the view. 
		/// If negative, it will be relative to the right edge of the container.
		/// </summary>
		public LayoutLength HorizontalOffset;

		/// <summary>
		/// The horizontal length of the view. If negative, the length will be relative
		/// to the horizontal length of the container (negative length is added).
		/// </summary>
		public LayoutLength HorizontalLength;

		/// <summary>
		/// The vertical offset of the top edge of the view. If negative,
		/// it will be relative to the bottom edge of the container.
		/// </summary>
		public LayoutLength VerticalOffset;

		/// <summary>
		/// The vertical length of the view. If negative, the length will
		/// be relative to the vertical length of the container (negative length is added).
		/// </summary>
		public LayoutLength VerticalLength;

		/// <summary>
		/// Applies the layout
		/// </summary>
		/// <param name="view">The view to align.</param>
		/// <param name="x">The X position of the parent.</param>
		/// <param name="y">The y position of the parent.</param>
		/// <param name="width">The width of the parent.</param>
		/// <param name="height">The height of the parent.</param>
		public void ApplyTo (View view, double x, double y, double width, double height, bool debug) {
			if (Offscreen) {
				if (debug) {
					Log.Debug ("  layout offscreen");
				}
				// A zero-size rectangle far outside the parent keeps the view laid out but out of
				// sight; offsets and lengths are ignored in this case.
				view.Layout (new Rectangle (-1000, -1000, 0, 0));
				return;
			}

			// A negative offset counts back from the far edge; with width 300, Absolute(-50) gives
			// x + 250 and Relative(-0.25) gives x + 225. The sign is tested on Value, so it works
			// for either unit.
			var absolute_x = (HorizontalOffset.Value < 0) ? x + width + HorizontalOffset.GetAbsolute (width) : x + HorizontalOffset.GetAbsolute (width);
			var absolute_y = (VerticalOffset.Value < 0) ? y + height + VerticalOffset.GetAbsolute (height) : y + VerticalOffset.GetAbsolute (height);
			// Only a positive length is scaled; zero or any negative length fills the whole parent
			// length, so Relative(0.5) of 300 gives 150 but Absolute(-20) still gives 300.
			var absolute_w = (HorizontalLength.Value > 0) ? HorizontalLength.GetAbsolute (width) : width;
			var absolute_h = (VerticalLength.Value > 0) ? VerticalLength.GetAbsolute (height) : height;

			if (debug) {
				Log.Debug ($"  view.Layout (new Rectangle ({absolute_x}, {absolute_y}, {absolute_w}, {absolute_h}));");
			}
			view.Layout (new Rectangle (absolute_x, absolute_y, absolute_w, absolute_h));
		}
	}
}
