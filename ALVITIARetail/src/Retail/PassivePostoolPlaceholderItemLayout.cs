/*
 * Shows a summary cell for a placeholder that groups passive postools. It displays a bold orange
 * translated title, the number of grouped postools, and the total product count across them. All
 * text comes from the builder delegates, so nothing is assigned at bind time.
 */
using System.Linq;

using Xamarin.Forms;

using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Retail.Postool;

namespace ALVITIA.Retail
{
	public sealed class PassivePostoolPlaceholderItemLayout : ItemLayout<PassivePostoolPlaceholder>
	{
		private ItemImage _image;
		private ItemButton _icon_products;
		private ItemButton _icon_materials;

		public PassivePostoolPlaceholderItemLayout(IWindowContext window_context) : base(window_context, true)
		{
		}

		protected override void InitializeCell()
		{
			this._image = this._builder.AddImage(null);

			// Both buttons are created with opacity 0, so they are invisible when the cell is
			// built.
			this._icon_products = this._builder.AddButton("ProductModel", o => o.Opacity = 0);
			this._icon_materials = this._builder.AddButton("MaterialModel", o => o.Opacity = 0);

			this._builder.AddText(
				0, 0, 1, 2,
				(it, o, row) => {
					o.TextColorNormal = Xamarin.Forms.Color.FromHex("#b26b00");
					o.Text = "#passive postool placeholder".Translate();
				},
				o => { o.FontAttributes = Xamarin.Forms.FontAttributes.Bold; });
			this._builder.AddTextWithHeader(
				1,
				"#passive postool placeholder count postools:", 
				(it, o, row) => o.Text = row.PassivePostools.Length.ToString());
			this._builder.AddTextWithHeader(
				2,
				"#passive postool placeholder count products:",
				(it, o, row) => o.Text = row.PassivePostools.Select(p => p._count_products ?? 0).Sum().ToString());
		}

		protected override void SetupCell(PassivePostoolPlaceholder row)
		{
		}
	}
}
