/*
 * Builds the full postool list cell: an image, two icon buttons for products and materials, and a
 * column of text lines filled from the row's model. InitializeCell creates the controls once and
 * keeps the image and buttons in fields, which SetupCell then updates per row, so SetupCell
 * depends on InitializeCell having run first. Text lines are numbered by a running counter, and an
 * extra line listing linked sis ids is added only when the current user has the postool-superadmin
 * role while the cell is built. SetupCell chooses the image source and sets button visibility,
 * timing each step with static stopwatches and logging the results.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Framework;
using ALVITIA.Models;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    public sealed class PostoolItemLayout :
        ItemLayout<PostoolModel>
    {
        /// <summary>
        /// Set in InitializeCell; SetupCell dereferences this and both buttons with the
        /// null-forgiving operator.
        /// </summary>
        private ItemImage? _image;
        private ItemButton? _icon_products;
        private ItemButton? _icon_materials;

        public PostoolItemLayout(IWindowContext window_context) : base(window_context, true)
        {
            this.SetHasFrame(true);
        }

        protected override void InitializeCell()
        {
            _image = _builder.AddImage();

            // Buttons are keyed by model name; whether each one shows is decided per row in
            // SetupCell.
            _icon_products = _builder.AddButton(nameof(ProductModel), o =>
            {
                o.FontIcon = AssetsSyvonex.FONT_ICON_DEVICE_TABLET_BLACK;
            });

            _icon_materials = _builder.AddButton(nameof(MaterialModel), o =>
            {
                o.FontIcon = AssetsSyvonex.FONT_ICON_PAGES_BLACK;
            });

            // Running line index: each text call takes the current value and then advances it,
            // giving type 0, title 1 and so on up to lager 7, with the superadmin sis line at 8.
            // Inside the callbacks, row is the model parameter, not this counter.
            var row = 0;

            // Same type label rule as the header cell, in bold across two columns.
            _builder.AddText(row++, 0, 1, 2, (it, o, row) =>
            {
                o.TextColorNormal = row.IsPassive ? Color.FromHex("#b26b00") : Color.Black;

                var type = row.GetListTypePostool();
                if (type != null)
                    o.Text = Table.ToLabelShort(type, "#unknown type_postool");
                else
                    o.Text = row.type_postool_id > 0 ? "#unknown type_postool" : row.IsPassive ? "#passive postool".Translate() : "#shop-owned postool".Translate();
            }, o =>
            {
                o.FontAttributes = FontAttributes.Bold;
            });

            _builder.AddTextWithHeader(row++, "#postool_title:", (it, o, row) =>
            {
                o.Text = row.postool_title;
            });

            _builder.AddTextWithHeader(row++, "S/N: ", (it, o, row) =>
            {
                o.Text = row.postool_serial;
            });

            _builder.AddTextWithHeader(row++, "#layout: ", (it, o, row) =>
            {
                if (row.type_postool_layout_id != 0)
                {
                    var layout = row.GetListTypePostoolLayout()?.type_postool_layout_name ?? $"#{row.type_postool_layout_id}";

                    o.Text = layout;
                }
                else
                    o.Text = string.Empty;
            });

            _builder.AddTextWithHeader(row++, "#timestamp delivery: ", (it, o, row) =>
            {
                if (row.postool_time_delivery.IsNotNull())
                    o.Text = row.postool_time_delivery.FormatLocal("#no date".Translate());
                else
                    o.Text = string.Empty;
            });

            _builder.AddTextWithHeader(row++, "#postool has products label:", (it, o, row) =>
            {
                // Null or 0 leaves the line blank; 1 gives the single-product text, and larger
                // counts fill {0} in the translated pattern.
                if (row._count_products.HasValue && row._count_products > 0)

                    o.Text = row._count_products <= 0 ? "#postool has no products" : row._count_products == 1 ? "#postool has one product" : "#postool has {0} products".Translate().Replace("{0}", row._count_products.ToString());
                else
                    o.Text = string.Empty;
            });

            _builder.AddTextWithHeader(row++, "#postool has materials label:", (it, o, row) =>
            {
                if (row._count_materials.HasValue && row._count_materials > 0)
                    o.Text = row._count_materials <= 0 ? "#postool has no materials" : row._count_materials == 1 ? "#postool has one material" : "#postool has {0} materials".Translate().Replace("{0}", row._count_materials.ToString());
                else
                    o.Text = string.Empty;
            });

            _builder.AddTextWithHeader(row++, "#lager:", (it, o, row) =>
            {
                o.Text = row._stock_name;
            });

            // The role is checked once, while the cell is built, not for each row.
            if (_wrapper.AuthenticationDetails.CurrentUser.HasRole("postool-superadmin"))
            {
                _builder.AddTextWithHeader(row++, "#sis_id:", (it, o, row) =>
                {
                    if (row.id != 0)
                    {
                        // On every fill, queries the service for each sis whose s17_postool_id
                        // equals this row's id and joins their ids with ", "; a row with id 0
                        // shows nothing.
                        var sis_list = _wrapper.Get<SisService>().GetBy(sis => sis.s17_postool_id == row.id);

                        o.Text = sis_list.Select(sis => sis.id).Join(", ");
                    }
                    else
                        o.Text = string.Empty;
                });
            }
        }

        /// <summary>
        /// Static, so every instance shares these timers; SetupCell resets them first, so each log
        /// line covers only the current call.
        /// </summary>
        static Stopwatch sw1 = new Stopwatch();
        static Stopwatch sw2 = new Stopwatch();
        static Stopwatch sw3 = new Stopwatch();

        protected override void SetupCell([AllowNull] PostoolModel row)
        {
            sw1.Reset();
            sw2.Reset();
            sw3.Reset();

            sw1.Start();
            var type = row.GetListTypePostool();
            sw1.Stop();

            sw2.Start();
            // Image choice in order: the shop asset's image if one is found and IsNewerThan
            // today's Unix timestamp, else the type's file image with an empty-image default, else
            // the missing-image asset.
            if (_wrapper.Get<IndexedFileHelper>().GetImage(FileLookupMode.DefaultNull, (typeof(ShopAssetModel), row.postool_shop_asset_guid)) is FileImageResource image && image.IsNewerThan(Date.Today.UnixTimestamp))
                _image!.Resource = image;
            else if (type != null)
                _image!.Resource = _wrapper.Get<IndexedFileHelper>().GetImage(FileLookupMode.DefaultEmptyImage, (typeof(FileModel), type.type_postool_file_guid))!;
            else
                _image!.Resource = AssetsSyvonex.IMAGE_MISSING;
            sw2.Stop();

            sw3.Start();
            // A row with a stock name hides both buttons; otherwise each button follows the row's
            // own _show_button_ flag.
            if (!string.IsNullOrEmpty(row._stock_name))
                DeclarationScope.IsVisible[_icon_products!, _icon_materials!] = false;
            else
            {
                DeclarationScope.IsVisible[_icon_products!] = row._show_button_products;
                DeclarationScope.IsVisible[_icon_materials!] = row._show_button_materials;
            }
            sw3.Stop();

            // Logs the elapsed milliseconds of the three steps: type lookup, image choice and
            // button visibility.
            Log.RemoveLater($"PEL: sw1 = {sw1.Elapsed.TotalMilliseconds}, sw2 = {sw2.Elapsed.TotalMilliseconds}, sw3 = {sw3.Elapsed.TotalMilliseconds}");
        }
    }
}
