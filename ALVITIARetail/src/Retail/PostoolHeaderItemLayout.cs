using System;
using System.Diagnostics.CodeAnalysis;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    public sealed class PostoolHeaderItemLayout :
        ItemLayout<PostoolModel>
    {
        public PostoolHeaderItemLayout(IWindowContext window_context) : base(window_context, true)
        {
        }

        protected override void InitializeCell()
        {
            // Type label: the linked type's short label if one resolves; otherwise a nonzero
            // type_postool_id that does not resolve shows the unknown marker, and id 0 falls back
            // to the translated passive or shop-owned text.
            _builder.AddText(0, 0, 1, 2, (it, o, row) =>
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

            _builder.AddTextWithHeader(1, "S/N: ", (it, o, row) =>
            {
                o.Text = row.postool_serial;
            });

            _builder.AddTextWithHeader(2, "#layout: ", (it, o, row) =>
            {
                if (row.type_postool_layout_id != 0)
                {
                    // Uses the resolved layout's name, and if the lookup yields null shows the raw
                    // id instead, e.g. id 12 gives "#12"; id 0 leaves the line blank.
                    var layout = row.GetListTypePostoolLayout()?.type_postool_layout_name ?? $"#{row.type_postool_layout_id}";

                    o.Text = layout;
                }
                else
                    o.Text = string.Empty;
            });

            _builder.AddTextWithHeader(3, "#timestamp delivery: ", (it, o, row) =>
            {
                // Blank when there is no delivery time; FormatLocal is given a translated fallback
                // text.
                if (row.postool_time_delivery.IsNotNull())
                    o.Text = row.postool_time_delivery.FormatLocal("#no date".Translate());
                else
                    o.Text = string.Empty;
            });

            _builder.AddTextWithHeader(4, "#parent postool:", (it, o, row) =>
            {
                var parent_postool = row.parent_postool;
                // Shows the parent's short label, with "null" as its fallback text, or nothing
                // when there is no parent.
                if (parent_postool != null)
                    o.Text = Table.ToLabelShort(parent_postool, "null");
                else
                    o.Text = string.Empty;
            });

            _builder.AddTextWithHeader(5, "#postool has products label:", (it, o, row) =>
            {
                // Filled only for a known positive count: 1 gives the single-product text, and 3
                // gives the translated pattern with {0} replaced by "3"; null or 0 leaves the line
                // blank.
                if (row._count_products.HasValue && row._count_products > 0)

                    o.Text = row._count_products <= 0 ? "#postool has no products" : row._count_products == 1 ? "#postool has one product" : "#postool has {0} products".Translate().Replace("{0}", row._count_products.ToString());
                else
                    o.Text = string.Empty;
            });

            _builder.AddTextWithHeader(6, "#postool has materials label:", (it, o, row) =>
            {
                // Same rule as the product count: null or 0 blanks the line, 1 gets its own text,
                // larger counts fill {0}.
                if (row._count_materials.HasValue && row._count_materials > 0)
                    o.Text = row._count_materials <= 0 ? "#postool has no materials" : row._count_materials == 1 ? "#postool has one material" : "#postool has {0} materials".Translate().Replace("{0}", row._count_materials.ToString());
                else
                    o.Text = string.Empty;
            });

            _builder.AddTextWithHeader(7, "#lager:", (it, o, row) =>
            {
                o.Text = row._stock_name;
            });
        }

        /// <summary>
        /// Nothing is set per row here, since every line is filled by its own callback.
        /// </summary>
        protected override void SetupCell([AllowNull] PostoolModel row)
        {
        }
    }
}
