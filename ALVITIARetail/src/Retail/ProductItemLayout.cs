/*
 * Lays out one product list cell as an image plus six text rows: product type, serial number,
 * delivery and pickup timestamps, software and stock name. InitializeCell creates these views once
 * through the inherited builder, and each text row gets a callback that fills it from a
 * ProductModel. SetupCell then chooses the image for a given row. It uses the shop asset image if
 * one is found, then the product type's file image, then a missing-image asset.
 */
using System;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Forms;
using ALVITIA.Utility;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    public sealed class ProductItemLayout : ItemLayout<ProductModel>
    {
        ItemImage _image;

        public ProductItemLayout(IWindowContext window_context)
            : base(window_context, true)
        {
            this.SetHasFrame(true);
        }

        protected override void InitializeCell()
        {
            // The image view is kept in _image so that SetupCell can replace its resource for each
            // row.
            _image = _builder.AddImage();

            // Type produkt
            _builder.AddText(0, 0, 1, 2, (it, o, row) => { o.TextColorNormal = Color.Black; var type_product = row.GetListTypeProduct(); if (type_product != null) { o.Text = type_product.ToLabelShort("#unknown type_product"); } else { o.Text = "#unknown type_product".Translate(); } }, o => { o.FontAttributes = FontAttributes.Bold; });

            // IMEI
            _builder.AddTextWithHeader(1, "S/N: ", (it, o, row) => { o.Text = row.product_imei; });

            // Leveringsdato
            _builder.AddTextWithHeader(2, "#timestamp delivery: ", (it, o, row) => { if (row.product_time_delivery.IsNotNull()) { o.Text = row.product_time_delivery.FormatLocal(TranslationExtensions.Translate("#no date"), ""); } else { o.Text = string.Empty; } });

            // Like the delivery row, this row sets empty text when there is no pickup timestamp
            // rather than leaving the text unset.
            _builder.AddTextWithHeader(3, "#timestamp pickup: ", (it, o, row) => { if (row.product_time_pickup.IsNotNull()) { o.Text = row.product_time_pickup.FormatLocal(TranslationExtensions.Translate("#no date"), ""); } else { o.Text = string.Empty; } });

            // Software
            _builder.AddTextWithHeader(4, "#type_product_software_id:", (it, o, row) => { if (row.product_type_product_software_id > 0) { var software = row.GetListTypeProductSoftware(); if (software != null) { o.Text = software.ToLabelLong("null"); return; } } o.Text = string.Empty; });

            // Lager Name
            _builder.AddTextWithHeader(5, "#lager:", (it, o, row) => { o.Text = row._stock_name ?? string.Empty; });
        }

        protected override void SetupCell(ProductModel row)
        {
            // The product type is looked up here, but it is only used by the fallback branches
            // below.
            var type = row.GetListTypeProduct();

            // Check if item image exists
            var img = _wrapper.Get<IndexedFileHelper>().GetImage(FileLookupMode.DefaultNull, (typeof(ShopAssetModel), row.product_shop_asset_guid)) as FileImageResource;
            if (img is object)
            {
                // An asset image that is found but not newer than today's timestamp is ignored,
                // and the code falls through to the type image.
                if (img.IsNewerThan(Date.Today.UnixTimestamp))
                {
                    _image.Resource = img;
                    // Returning here skips the product type fallback.
                    return;
                }
            }

            if (type != null)
            {
                // Fallback to product type image
                _image.Resource = _wrapper.Get<IndexedFileHelper>().GetImage(FileLookupMode.DefaultEmptyImage, (typeof(FileModel), type.type_product_file_guid));
            }
            else
            {
                // If the row has no product type, there is no file to look up, so the fixed
                // missing-image asset is shown.
                _image.Resource = (ImageResource)AssetsSyvonex.IMAGE_MISSING;
            }
        }
    }
}
