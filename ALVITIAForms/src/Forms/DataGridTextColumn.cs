/*
 * Column definition whose cell models are DataGridTextCell instances, one created per rendered
 * cell by MakeCellModel.
 */
using Xamarin.Forms;

namespace ALVITIA.Forms
{
  public class DataGridTextColumn : DataGridBaseColumn<DataGridTextCell>
  {
    public override DataGridBaseCell MakeCellModel(DataGridControl parent, DataGridRenderedCell rendered_cell, DataGridRenderedColumn column)
    {
      return new DataGridTextCell(parent, rendered_cell, column);
    }
  }
}
