/*
 * Defines a data grid cell that adds nothing to the base cell except creating a
 * DataGridPopupCellRenderer for the given platform.
 */
using ALVITIA.Skia;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	public sealed class DataGridPopupCell : DataGridBaseCell
	{
		public DataGridPopupCell(DataGridControl parent, DataGridRenderedCell rendered_cell, DataGridRenderedColumn column) : base(parent, rendered_cell, column)
		{
		}
		public override DataGridBaseCellRenderer MakeRenderer(SkiaPlatform platform)
		{
			return new DataGridPopupCellRenderer(platform, this);
		}
	}
}
