using Xamarin.Forms;

namespace ALVITIA.Forms
{
	public static class GridExtensions
	{
		/// <summary>
		/// The grid position is set on the view before it is added, so the grid lays it out in the
		/// right cell from the start.
		/// </summary>
		public static void Add<T>(this Grid.IGridList<T> grid_children, int row, int column, int row_span, int column_span, T view) where T : View
		{
			Grid.SetRow(view, row);
			Grid.SetColumn(view, column);
			Grid.SetRowSpan(view, row_span);
			Grid.SetColumnSpan(view, column_span);
			grid_children.Add(view);
		}

		/// <summary>
		/// Sets the grid cell (and spans) of the view and returns it, for adding inline.
		/// </summary>
		public static T UseAsGrid<T>(this T view, int row, int column, int columns = 1, int rows = 1) where T : View
		{
			Grid.SetRow(view, row);
			Grid.SetColumn(view, column);
			Grid.SetRowSpan(view, rows);
			Grid.SetColumnSpan(view, columns);
			return view;
		}

		/// <summary>
		/// The grid's attached cell properties in extension form (view.SetRow(1)).
		/// </summary>
		public static void SetRow(this BindableObject view, int row) => Grid.SetRow(view, row);

		public static void SetColumn(this BindableObject view, int column) => Grid.SetColumn(view, column);

		public static void SetColumnSpan(this BindableObject view, int span) => Grid.SetColumnSpan(view, span);

		/// <summary>
		/// Adds the view to the grid in the cell (row, column), spanning the columns; returns the
		/// view, for building it inline.
		/// </summary>
		public static T Attach<T>(this T view, Grid grid, int row, int column, int column_span = 1) where T : View
		{
			grid.Children.Add(view.UseAsGrid(row, column, column_span));
			return view;
		}
	}
}
