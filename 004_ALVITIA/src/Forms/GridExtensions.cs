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
	}
}
