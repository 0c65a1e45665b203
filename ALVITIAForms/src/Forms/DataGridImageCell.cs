/*
 * Defines an image cell for the data grid. LoadText reads the image, aspect and original-size flag
 * from the column's definition for this row's context and caches them behind getters. SendClicked
 * runs the column's per-row command.
 */
using ALVITIA.Skia;
using Xamarin.Forms;

namespace ALVITIA.Forms
{
	public sealed class DataGridImageCell : DataGridBaseCell
	{
		private ImageResource _image_resource;
		private Aspect _aspect;
		private bool _use_original_size;

		public DataGridImageCell(DataGridControl parent, DataGridRenderedCell rendered_cell, DataGridRenderedColumn column) : base(parent, rendered_cell, column)
		{
		}

		public ImageResource GetImage()
		{
			return _image_resource;
		}
		public Aspect GetAspectRatio()
		{
			return _aspect;
		}
		public bool GetUseOriginalSize()
		{
			return _use_original_size;
		}
		public override void LoadText()
		{
			base.LoadText();
			// This cast throws if the column definition is not a DataGridImageColumn.
			var def = (DataGridImageColumn)Column.ColumnDefinition;
			_image_resource = def.PropertyImage.Load(RenderedCell.Row.RowContext);
			_aspect = def.AspectRatio;
			_use_original_size = def.UseOriginalSize;
		}
		public void SendClicked()
		{
			var def = (DataGridImageColumn)Column.ColumnDefinition;
			var command = def.PropertyCommand.Load(RenderedCell.Row.RowContext);
			// If the loaded command is null, the click is ignored.
			command?.Execute(null);
		}
		public override DataGridBaseCellRenderer MakeRenderer(SkiaPlatform platform)
		{
			return new DataGridImageCellRenderer(platform, this);
		}
	}
}
