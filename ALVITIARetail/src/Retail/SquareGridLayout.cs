using System;
using System.Linq;
using ALVITIA.Forms;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
	/// <summary>
	/// Lays its visible children out as equal squares, row by row: as many columns as fit with a
	/// side of at least MinimumCellSideLength, the squares growing to fill the width.
	/// </summary>
	public sealed class SquareGridLayout : Layout<View>
	{
		private readonly IWindowContext _window_context;

		public double Spacing { get; set; }
		public double MinimumCellSideLength { get; set; } = 100;

		public SquareGridLayout(IWindowContext window_context)
		{
			_window_context = window_context;
		}

		/// <summary>
		/// Columns and side length for a width, e.g. width 470, minimum 150 and spacing 10 give 3
		/// columns of side 150.
		/// </summary>
		public (int columns, double side) GetCellSize(double width)
		{
			var columns = Math.Max(1, (int)Math.Floor((width + Spacing) / (MinimumCellSideLength + Spacing)));
			var side = Math.Max(0, (width - (columns - 1) * Spacing) / columns);
			return (columns, side);
		}

		protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
		{
			var width = double.IsInfinity(widthConstraint) ? MinimumCellSideLength : widthConstraint;
			var (columns, side) = GetCellSize(width);
			var count = Children.Count(c => c.IsVisible);
			var rows = (count + columns - 1) / columns;
			var height = rows == 0 ? 0 : rows * side + (rows - 1) * Spacing;
			return new SizeRequest(new Size(width, height));
		}

		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			var (columns, side) = GetCellSize(width);
			var index = 0;
			foreach (var child in Children.Where(c => c.IsVisible))
			{
				var column = index % columns;
				var row = index / columns;
				LayoutChildIntoBoundingRegion(child, new Rectangle(x + column * (side + Spacing), y + row * (side + Spacing), side, side));
				++index;
			}
		}
	}
}
