/*
 * Column type whose cells use DataGridPopupCell models, created one per rendered cell by
 * MakeCellModel.
 */
namespace ALVITIA.Forms
{
    public class DataGridPopupColumn : DataGridBaseColumn<DataGridPopupCell>
    {
        public override DataGridBaseCell MakeCellModel(DataGridControl parent, DataGridRenderedCell rendered_cell, DataGridRenderedColumn column)
        {
            return new DataGridPopupCell(parent, rendered_cell, column);
        }
    }
}
