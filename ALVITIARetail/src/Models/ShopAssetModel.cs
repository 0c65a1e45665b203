/*
 * Maps the shop_asset table to a model that also acts as an IFileModel, and hands queued records
 * whose JSON still holds the thumbnail placeholder to the shop asset queue handler.
 */
using System;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using Newtonsoft.Json;
namespace ALVITIA.Models
{
	[Table("shop_asset")]
	public sealed partial class ShopAssetModel : Model<ShopAssetTable>, IFileModel
	{
		/// <summary>
		/// The interface's comment is stored in the shop_asset_comment column rather than in a
		/// member of its own.
		/// </summary>
		string IFileModel.comment { get => shop_asset_comment; set => shop_asset_comment = value; }
		string IFileModel.thumbnail_base64 { get => thumbnail_base64; set => thumbnail_base64 = value; }
		string IFileModel.thumbnail_gzip_base64 { get => thumbnail_gzip_base64; set => thumbnail_gzip_base64 = value; }
		/// <summary>
		/// Both thumbnails are plain auto-properties with JSON names but no Column attribute,
		/// unlike the stored columns.
		/// </summary>
		[JsonProperty("thumbnail_base64")]
		public string thumbnail_base64 { get; set; }
		[JsonProperty("thumbnail_gzip_base64")]
		public string thumbnail_gzip_base64 { get; set; }

		public override void HandleQueued(ModelQueuedEventArgs e)
		{
			if (string.IsNullOrEmpty(e.Json)) Log.Fatal(string.Format("Assertion failed: JSON cannot be null. {0}", Environment.StackTrace));
			if (string.IsNullOrEmpty(e.FullPathOfJson)) Log.Fatal(string.Format("Assertion failed: Path to queue file cannot be null. {0}", Environment.StackTrace));
			// The ?? string.Empty keeps Contains from running on null JSON if execution continues
			// after the Log.Fatal calls above.
			if ((e.Json ?? string.Empty).Contains(QueueBaseFileHandler<ShopAssetModel>.THUMBNAIL_PLACEHOLDER))
			{
				ALVITIA.Framework.QueueShopAssetHandler.Get(WindowContext.GetEmpty(_wrapper), server_id).HandleQueued(this, local_file_path, e.FullPathOfJson);
			}
		}
		public ShopAssetModel(ModelParameters parameters) : base(parameters)
		{
		}
	}
}
