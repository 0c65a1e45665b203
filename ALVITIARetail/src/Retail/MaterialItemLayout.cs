/*
 * Renders a framed list cell for a material. The first three text rows mirror the linked list-type
 * material: its category, title and subtitle. The remaining rows show delivery time, pickup time
 * and port. The image prefers the shop asset's file when it is newer than today, then the material
 * type's image, then a fixed missing-image asset.
 */
using Xamarin.Forms;

using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
	public sealed class MaterialItemLayout : ItemLayout<MaterialModel>
	{
		private ItemImage _image;

		public MaterialItemLayout(IWindowContext window_context) : base(window_context, true)
		{
			this.SetHasFrame(true);
		}

		protected override void InitializeCell()
		{
			this._image = this._builder.AddImage(null);
			this._builder.AddText(0, 0, 1, 2, (it, o, row) =>
			{
				o.TextColorNormal = Xamarin.Forms.Color.Black;
				// The linked type is fetched again in each row delegate, and each row shows an
				// empty string when there is none.
				var listTypeMaterial = row.GetListTypeMaterial();
				o.Text = listTypeMaterial != null ? listTypeMaterial.GetDisplayNameCategory() : string.Empty;
			}, o => { o.FontAttributes = Xamarin.Forms.FontAttributes.Bold;});
			this._builder.AddText(1, 0, 1, 2, (it, o, row) =>
			{
				var listTypeMaterial = row.GetListTypeMaterial();
				o.Text = listTypeMaterial != null ? listTypeMaterial.type_material_title : string.Empty;
			});
			this._builder.AddText(2, 0, 1, 2, (it, o, row) =>
			{
				var listTypeMaterial = row.GetListTypeMaterial();
				o.Text = listTypeMaterial != null ? listTypeMaterial.type_material_title_sub : string.Empty;
			});
			// A null timestamp gives empty text. Otherwise FormatLocal is passed the translated
			// "#no date" text along with the value.
			this._builder.AddTextWithHeader(3, "#timestamp delivery: ", (it, o, row) => o.Text = row.material_time_delivery.IsNotNull() ? row.material_time_delivery.FormatLocal(TranslationExtensions.Translate("#no date")) : string.Empty);
			this._builder.AddTextWithHeader(4, "#timestamp pickup: ", (it, o, row) => o.Text = row.material_time_pickup.IsNotNull() ? row.material_time_pickup.FormatLocal(TranslationExtensions.Translate("#no date")) : string.Empty);
			// A null port shows as empty text.
			this._builder.AddTextWithHeader(5, "#port:", (it, o, row) => o.Text = row.material_postool_port ?? string.Empty);
		}

		protected override void SetupCell(MaterialModel row)
		{
			var listTypeMaterialModel = row.GetListTypeMaterial();
			// A null result, or a resource that is not a FileImageResource, leaves this null, and
			// the cell skips to the type image.
			var shopAssetModelFile = this._wrapper.Get<IndexedFileHelper>().GetImage(FileLookupMode.DefaultNull, ((TableType)typeof(ShopAssetModel), row.material_shop_asset_guid)) as FileImageResource;
			if (shopAssetModelFile != null)
			{
				// The asset image wins only when its file is newer than Date.Today's Unix
				// timestamp. An older file falls through to the type image below.
				if (shopAssetModelFile.IsNewerThan(Date.Today.UnixTimestamp))
				{
					this._image.Resource = shopAssetModelFile;
					return;
				}
			}

			if (listTypeMaterialModel != null)
			{
				this._image.Resource = this._wrapper.Get<IndexedFileHelper>().GetImage(FileLookupMode.DefaultEmptyImage, ((TableType)typeof(FileModel), listTypeMaterialModel.type_material_file_guid));
			}
			else
			{
				// Without a linked type there is no file GUID to look up, so the fixed
				// missing-image asset is shown.
				this._image.Resource = AssetsSyvonex.IMAGE_MISSING;
			}
		}
	}

}
