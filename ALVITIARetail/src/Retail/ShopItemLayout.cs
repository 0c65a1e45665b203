/*
 * Lays out a framed shop cell with a bold name, the street, and zip plus city in a star-width
 * first column. Centred external-id labels, values and the distance sit in two fixed columns of 65
 * and 60. Which text cells exist is decided once, when the cell is built, from how many configured
 * servers are not the account project. For each row, the label and value helpers pick the same id
 * by the same priority, and SetupCell loads the shop's asset image.
 */
using System;
using System.Linq;
using Xamarin.Forms;

using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Standard;

using static AssetsSyvonex;
using ALVITIA.Retail;

namespace ALVITIA.Retail
{
	public sealed class ShopItemLayout : ItemLayout<ShopModel>
	{
		public ShopItemLayout(IWindowContext window_context) : base(window_context, true)
		{
			this.SetHasFrame(true);
		}

		protected override void InitializeCell()
		{
			_image = _builder.AddImage();
			_builder.SetColumnWidth(0, GridLength.Star);
			_builder.SetColumnWidth(1, new GridLength(65));
			_builder.SetColumnWidth(2, new GridLength(60));
			_builder.AddText(0, 0, 1, 2, (it, o, row) => o.Text = row.shop_name, o => o.FontAttributes = FontAttributes.Bold, LineBreakMode.TailTruncation);            
			_builder.AddText(1, 0, (it, o, row) => o.Text = row.shop_addr_street, null, LineBreakMode.TailTruncation );
			_builder.AddText(2, 0, (it, o, row) => o.Text = row.shop_addr_zip + " " + row.shop_addr_city, null, LineBreakMode.TailTruncation);

			// With two or more non-account servers, the tenant display name is added and the
			// ext-id label and value texts move one row index down (2 and 3 instead of 1 and 2).
			// For example, servers for projects account, a and b count as 2.
			if (_wrapper.Get<ServerService>().GetAll().Count(s => s.ProjectName != "account") >= 2)
			{
				_builder.AddText(2, 1, (it, o, row) => o.Text = "#shop_ext_id1 label: ".Translate(), o => o.HorizontalTextAlignment = TextAlignment.Center, LineBreakMode.NoWrap);
				_builder.AddText(3, 1, (it, o, row) => o.Text = _formatOtherExtIdsLabel(row), o => o.HorizontalTextAlignment = TextAlignment.Center, LineBreakMode.NoWrap);
				_builder.AddText(0, 2, (it, o, row) => o.Text = row._shop_distance_formatted, o => o.HorizontalTextAlignment = TextAlignment.Center, LineBreakMode.TailTruncation);
				_builder.AddText(1, 1, 1, 2, (it, o, row) => o.Text = _formatTenantName(row), o => o.HorizontalTextAlignment = TextAlignment.Center, LineBreakMode.TailTruncation);
				_builder.AddText(2, 2, (it, o, row) => o.Text = _formatExtId1(row),  o => o.HorizontalTextAlignment = TextAlignment.Center, LineBreakMode.TailTruncation);
				_builder.AddText(3, 2, (it, o, row) => o.Text = _formatOtherExtIds(row), o => o.HorizontalTextAlignment = TextAlignment.Center, LineBreakMode.TailTruncation);
			}
			else
			{
				_builder.AddText(1, 1, (it, o, row) => o.Text = "#shop_ext_id1 label: ".Translate(), o => o.HorizontalTextAlignment = TextAlignment.Center, LineBreakMode.NoWrap);
				_builder.AddText(2, 1, (it, o, row) => o.Text = _formatOtherExtIdsLabel(row), o => o.HorizontalTextAlignment = TextAlignment.Center, LineBreakMode.NoWrap);
				_builder.AddText(0, 2, (it, o, row) => o.Text = row._shop_distance_formatted, o => o.HorizontalTextAlignment = TextAlignment.Center, LineBreakMode.TailTruncation);
				_builder.AddText(1, 2, (it, o, row) => o.Text = _formatExtId1(row), o => o.HorizontalTextAlignment = TextAlignment.Center, LineBreakMode.TailTruncation);
				_builder.AddText(2, 2, (it, o, row) => o.Text = _formatOtherExtIds(row), o => o.HorizontalTextAlignment = TextAlignment.Center, LineBreakMode.TailTruncation);
			}
		}

		/// <summary>
		/// The row's server is resolved on every call, so each shop shows its own tenant.
		/// </summary>
		string _formatTenantName(ShopModel row)
		{
			return row.GetServer().TenantDisplayName;
		}

		string _formatExtId1(ShopModel row)
		{
			return row.shop_ext_id1;
		}

		/// <summary>
		/// Must keep the same order as _formatOtherExtIds (paceline id, then ext id 2, then ext id
		/// 3) so the label matches the value shown beside it; with none set, both return empty.
		/// </summary>
		string _formatOtherExtIdsLabel(ShopModel row)
		{
			if (!string.IsNullOrEmpty(row.shop_paceline_id))
				return "#shop_paceline_id: ".Translate();
			if (!string.IsNullOrEmpty(row.shop_ext_id2))
			{
				// A tenant-specific label is tried first; for example, tenant X looks up "#X
				// shop_ext_id2". When the result equals the key without "#", the check treats it
				// as untranslated and falls back to the generic label.
				var label_key = row.GetServer().TenantName + " shop_ext_id2";
				var t = ("#" + label_key).Translate();
				if (t == label_key) t = "#shop_ext_id2 label".Translate();
				return t + ": ";
			}

			if (!string.IsNullOrEmpty(row.shop_ext_id3))
			{
				var label_key = row.GetServer().TenantName + " shop_ext_id3";
				var t = ("#" + label_key).Translate();
				if (t == label_key) t = "#shop_ext_id3 label".Translate();
				return t + ": ";
			}

			return string.Empty;
		}

		string _formatOtherExtIds(ShopModel row)
		{
			if (!string.IsNullOrEmpty(row.shop_paceline_id))
				return row.shop_paceline_id;
			if (!string.IsNullOrEmpty(row.shop_ext_id2))
				return row.shop_ext_id2;
			if (!string.IsNullOrEmpty(row.shop_ext_id3))
				return row.shop_ext_id3;

			return string.Empty;
		}

		protected override void SetupCell(ShopModel shop)
		{
			if (_image != null)
			{
				// The lookup is keyed by the shop asset table and the shop's asset guid, with
				// DefaultEmptyImage passed as the lookup mode.
				_image.Resource = _wrapper.Get<IndexedFileHelper>().GetImage(FileLookupMode.DefaultEmptyImage, ((TableType)typeof(ShopAssetModel), shop.shop_asset_guid));
			}
		}

		ItemImage _image;
	}
}
