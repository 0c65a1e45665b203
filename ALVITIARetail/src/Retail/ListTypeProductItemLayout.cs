/*
 * Builds a list cell for a product type. It shows the image from its file GUID, a bold short
 * label, and header rows for division and category.
 */
using System;

using Xamarin.Forms;

using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Forms;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
	public sealed class ListTypeProductItemLayout : ItemLayout<ListTypeProductModel>
	{
		private ItemImage _image;
		public ListTypeProductItemLayout(IWindowContext window_context) : base(window_context, true)
		{

		}

		protected override void InitializeCell()
		{
			this._image = this._builder.AddImage(null);
			this._builder.AddText(0, 0, 1, 2, (it, o, row) => o.Text = Table.ToLabelShort(row, "#unknown type_postool"), o => { o.FontAttributes = Xamarin.Forms.FontAttributes.Bold; });
			// The ?? guards a null division title before Trim. With no separator joined here, Trim
			// only strips leading or trailing spaces and '>' characters.
			this._builder.AddTextWithHeader(1, "#division: ", (it, o, row) => o.Text = (row.GetDivision().division_title ?? "").Trim(' ', '>'));
			// The category string gets the same null guard and trimming, so a null category shows
			// as empty text.
			this._builder.AddTextWithHeader(2, "#category: ", (it, o, row) => o.Text = (row.GetCategory() ?? "").Trim(' ', '>'));

		}

		protected override void SetupCell(ListTypeProductModel row)
		{
			this._image.Resource = this._wrapper.Get<IndexedFileHelper>().GetImage(FileLookupMode.DefaultEmptyImage, ((TableType)typeof(FileModel), row.type_product_file_guid));
		}
	}
}
