/*
 * A grid column whose cell models are image cells, carrying per-column aspect, original-size and
 * per-row image and command loaders.
 */
using Xamarin.Forms;

namespace ALVITIA.Forms
{
    public class DataGridImageColumn : DataGridBaseColumn<DataGridTextCell>
    {
        public override DataGridBaseCell MakeCellModel(DataGridControl parent, DataGridRenderedCell rendered_cell, DataGridRenderedColumn column)
        {
            return new DataGridImageCell(parent, rendered_cell, column);
        }

        public Aspect AspectRatio;
        public bool UseOriginalSize = false;

        /// <summary>
        /// Both default loaders return null for every row until replaced.
        /// </summary>
        public DataGridBasePropertyAccess<ImageResource> PropertyImage = new DataGridBasePropertyAccess<ImageResource> { Load = o => null };
        public DataGridBasePropertyAccess<Command> PropertyCommand = new DataGridBasePropertyAccess<Command>() { Load = o => null };
    }
}
