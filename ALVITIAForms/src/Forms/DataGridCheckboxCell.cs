/*
 * A checkbox cell model whose only addition to the base cell is building a
 * DataGridCheckboxCellRenderer for itself.
 */
using ALVITIA.Skia;

namespace ALVITIA.Forms
{
    public sealed class DataGridCheckboxCell : DataGridBaseCell
    {
        public DataGridCheckboxCell(DataGridControl parent, DataGridRenderedCell rendered_cell, DataGridRenderedColumn column)
          : base(parent, rendered_cell, column)
        {
        }

        public override DataGridBaseCellRenderer MakeRenderer(ALVITIA.Skia.SkiaPlatform platform)
        {
            return new DataGridCheckboxCellRenderer(platform, this);
        }
    }
}
