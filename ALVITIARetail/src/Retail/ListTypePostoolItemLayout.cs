/*
 * Builds a list cell for a postool type. It shows the image from its file GUID, a bold short
 * label, and two header rows. One header row joins division and subdivision, and the other joins
 * group and generation.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
	public sealed class ListTypePostoolItemLayout : ItemLayout<ListTypePostoolModel>
	{
		private ItemImage _image;
		public ListTypePostoolItemLayout(IWindowContext window_context) : base(window_context, true)
		{

		}

		protected override void InitializeCell()
		{
			this._image = this._builder.AddImage(null);
			this._builder.AddText(0, 0, 1, 2, (it, o, row) => o.Text = Table.ToLabelShort(row, "#unknown type_postool"), o => { o.FontAttributes = Xamarin.Forms.FontAttributes.Bold; });
			// Trim removes a dangling separator when one part is empty or null. For example, "A"
			// with an empty subdivision gives "A > ", which trims to "A", and two empty parts give
			// "". Spaces or '>' at the outer ends of the titles are also stripped.
			this._builder.AddTextWithHeader(1, "#division: ", (it, o, row) => o.Text = (row.GetDivision().division_title + " > " + row.GetDivisionSub().division_sub_title).Trim(' ', '>'));
			this._builder.AddTextWithHeader(2, "#category: ", (it, o, row) => o.Text = (row.type_postool_group + " > " + row.type_postool_generation).Trim(' ', '>'));

		}

		protected override void SetupCell(ListTypePostoolModel row)
		{
			// The image is resolved at bind time, while the text rows are bound through the
			// builder's delegates.
			this._image.Resource = this._wrapper.Get<IndexedFileHelper>().GetImage(FileLookupMode.DefaultEmptyImage, ((TableType)typeof(FileModel), row.type_postool_file_guid));
		}
	}
}
