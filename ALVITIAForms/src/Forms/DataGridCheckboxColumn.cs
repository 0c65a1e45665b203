namespace ALVITIA.Forms
{
    public class DataGridCheckboxColumn : DataGridBaseColumn<DataGridCheckboxCell>
    {
        public FontIcon? FontIconCheckboxTrue;
        public FontIcon? FontIconCheckboxFalse;
        /// <summary>
        /// Mixed state has a default icon; true and false default to null and fall back to a drawn
        /// checkbox.
        /// </summary>
        public FontIcon? FontIconCheckboxMultiple = AssetsForms.FONT_ICON_TEXTURE_CHECKBOX;

        public override DataGridBaseCell MakeCellModel(DataGridControl parent, DataGridRenderedCell rendered_cell, DataGridRenderedColumn column)
        {
            return new DataGridCheckboxCell(parent, rendered_cell, column);
        }
    }
}
