/*
 * A view that only holds the header cell it belongs to, so that its renderer can reach and resize
 * that cell's column; it takes its window context from the owning grid.
 */
using System.Collections.Immutable;
using ALVITIA.Skia;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	public sealed class DataGridDraggingHandle : DataGridBaseView
	{
		#region Properties

		private readonly DataGridHeaderCell _header_cell;
		public DataGridHeaderCell HeaderCell => _header_cell;

		#endregion

		public DataGridDraggingHandle(DataGridControl parent, DataGridHeaderCell header_cell) : base(parent.GetWindowContext())
		{
			_header_cell = header_cell;
		}
	}
}
