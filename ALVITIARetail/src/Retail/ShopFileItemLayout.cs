/*
 * Renders a shop file row as a cell with an icon and two black text lines, the bold title above
 * the description. The row's data fills only the text.
 */
using Xamarin.Forms;

using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Standard;

using static AssetsSyvonex;

namespace ALVITIA.Retail
{
	public sealed class ShopFileItemLayout : ItemLayout<ShopFileModel>
	{
		public ShopFileItemLayout(IWindowContext window_context) : base(window_context, true)
		{
		}

		protected override void InitializeCell()
		{
			_icon = _builder.AddIcon();
			_builder.AddText(0, 0, 1, 2, (it, o, row) =>
				{ o.TextColorNormal = Color.Black;
				  o.Text = row.shop_file_title; }, o =>
				{ o.FontAttributes = FontAttributes.Bold; });
			_builder.AddText(1, 0, 1, 2, (it, o, row) =>
				{ o.TextColorNormal = Color.Black;
				  o.Text = row.shop_file_description; });
		}

		protected override void SetupCell(ShopFileModel row)
		{
			// The icon does not depend on the row, so every file shows the same attach-file glyph.
			_icon.FontIcon = FONT_ICON_ATTACH_FILE_BLACK;
		}

		ItemIcon _icon;
	}
}
