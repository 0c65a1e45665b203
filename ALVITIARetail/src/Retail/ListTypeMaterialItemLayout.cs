/*
 * Builds a list cell for a material type. It shows an image and three text rows: the bold category
 * display name, the title and the subtitle. The image is looked up for each bound row from the
 * type's file GUID.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Forms;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
	public sealed class ListTypeMaterialItemLayout : ItemLayout<ListTypeMaterialModel>
	{
		private ItemImage _image;
		public ListTypeMaterialItemLayout(IWindowContext window_context) : base(window_context, true)
		{

		}

		protected override void InitializeCell()
		{
			// The image slot starts with no resource, and SetupCell assigns it each time a row is
			// bound.
			this._image = this._builder.AddImage(null);
			this._builder.AddText(0, 0, 1, 2, (it, o, row) => o.Text = row.GetDisplayNameCategory(), o => { o.FontAttributes = Xamarin.Forms.FontAttributes.Bold;});
			this._builder.AddText(1, 0, 1, 2, (it, o, row) => o.Text = row.type_material_title);
			this._builder.AddText(2, 0, 1, 2, (it, o, row) => o.Text = row.type_material_title_sub);

		}

		protected override void SetupCell(ListTypeMaterialModel row)
		{
			// The lookup key pairs the FileModel table type with the row's file GUID.
			this._image.Resource = this._wrapper.Get<IndexedFileHelper>().GetImage(FileLookupMode.DefaultEmptyImage, ((TableType)typeof(FileModel), row.type_material_file_guid));
		}
	}
}
