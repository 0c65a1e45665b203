/*
 * Value helpers that return changed copies of Xamarin.Forms Rectangle and Thickness structs. They
 * grow or shrink a rectangle by a thickness, resize one axis while keeping its start, end or
 * centre fixed, clamp a size, or halve one side of a thickness.
 */
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	public static class GeometricExtensions
	{
		/// <summary>
		/// Each side moves outward by its own thickness, so (10,10,100,50) inflated by Thickness(5)
		/// gives (5,5,110,60); Deflate reverses this.
		/// </summary>
		public static Rectangle Inflate(this Rectangle that, Thickness value)
		{
			var result = that;
			result.X -= value.Left;
			result.Y -= value.Top;
			result.Width += value.Left + value.Right;
			result.Height += value.Top + value.Bottom;
			return result;
		}

		public static Rectangle Deflate(this Rectangle that, Thickness value)
		{
			var result = that;
			result.X += value.Left;
			result.Y += value.Top;
			// Nothing is clamped, so a thickness larger than the rectangle leaves a negative width
			// or height.
			result.Width -= value.Left + value.Right;
			result.Height -= value.Top + value.Bottom;
			return result;
		}

		/// <summary>
		/// Start keeps the left edge, End keeps the right edge and Center keeps the midpoint. For
		/// example, X=0 and Width=100 set to 60 gives X=0, 40 or 20 for these three. A position
		/// outside these three returns the rectangle unchanged.
		/// </summary>
		public static Rectangle SetWidth(this Rectangle that, double value, GeometricPosition position)
		{
			var result = that;
			switch (position)
			{
				case GeometricPosition.Start:
					result.Width = value;
					break;

				case GeometricPosition.End:
					result.X += result.Width - value;
					result.Width = value;
					break;

				case GeometricPosition.Center:
					result.X += (result.Width - value) / 2;
					result.Width = value;
					break;
			}
			return result;
		}

		/// <summary>
		/// Only SetMaxWidth has a default position (Center); the other clamps need one passed in.
		/// </summary>
		public static Rectangle SetMaxWidth(this Rectangle that, double value, GeometricPosition position = GeometricPosition.Center)
		{
			var result = that;
			if (result.Width > value)
			{
				result = result.SetWidth(value, position);
			}
			return result;
		}

		public static Rectangle SetMinWidth(this Rectangle that, double value, GeometricPosition position)
		{
			var result = that;
			if (result.Width < value)
			{
				result = result.SetWidth(value, position);
			}
			return result;
		}

		/// <summary>
		/// Uses the same anchoring as SetWidth, applied to Y and Height.
		/// </summary>
		public static Rectangle SetHeight(this Rectangle that, double value, GeometricPosition position)
		{
			var result = that;
			switch (position)
			{
				case GeometricPosition.Start:
					result.Height = value;
					break;

				case GeometricPosition.End:
					result.Y += result.Height - value;
					result.Height = value;
					break;

				case GeometricPosition.Center:
					result.Y += (result.Height - value) / 2;
					result.Height = value;
					break;
			}
			return result;
		}

		public static Rectangle SetMaxHeight(this Rectangle that, double value, GeometricPosition position)
		{
			var result = that;
			if (result.Height > value)
			{
				result = result.SetHeight(value, position);
			}
			return result;
		}

		public static Rectangle SetMinHeight(this Rectangle that, double value, GeometricPosition position)
		{
			var result = that;
			if (result.Height < value)
			{
				result = result.SetHeight(value, position);
			}
			return result;
		}

		public static Thickness HalfLeft(this Thickness that)
		{
			return new Thickness(that.Left / 2.0, that.Top, that.Right, that.Bottom);
		}

		public static Thickness HalfRight(this Thickness that)
		{
			return new Thickness(that.Left, that.Top, that.Right / 2.0, that.Bottom);
		}

		public static Thickness HalfTop(this Thickness that)
		{
			return new Thickness(that.Left, that.Top / 2.0, that.Right, that.Bottom);
		}

		public static Thickness HalfBottom(this Thickness that)
		{
			return new Thickness(that.Left, that.Top, that.Right, that.Bottom / 2.0);
		}
	}
}
