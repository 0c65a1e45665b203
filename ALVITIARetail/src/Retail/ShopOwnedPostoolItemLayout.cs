/*
 * Draws the framed cell for the shop-owned postool entry: one bold black translated title and an
 * image. The image is set to the empty image for every row, since nothing in the cell depends on
 * the row object.
 */
using System.Diagnostics;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Framework;

using static AssetsSyvonex;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
	public sealed class ShopOwnedPostoolItemLayout : ItemLayout<object>
	{
		public ShopOwnedPostoolItemLayout(IWindowContext window_context) : base(window_context, true)
		{
			this.SetHasFrame(true);
		}

		protected override void InitializeCell()
		{
			_image = _builder.AddImage();
			_builder.AddText(0, 0, 1, 2, (it, o, row) => o.Text = "#shop-owned postool".Translate(), o =>
				{ o.TextColorNormal = Xamarin.Forms.Color.Black;
				o.FontAttributes = Xamarin.Forms.FontAttributes.Bold; });
		}

		protected override void SetupCell(object row)
		{
			_image.Resource = IMAGE_EMPTY;
		}

		ItemImage _image;

		static Stopwatch sw1 = new Stopwatch(), sw2 = new Stopwatch(), sw3 = new Stopwatch();
	}
}
