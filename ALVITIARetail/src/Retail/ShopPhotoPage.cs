using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
	/// <summary>
	/// The shop's photos (its shop assets of type SHOP-PHOTO); "new photo" takes one, which is
	/// stored as a shop asset of the shop at once.
	/// </summary>
	[DefaultPagePermissions("shop-appuser")]
	public sealed class ShopPhotoPage : PageControl
	{
		/// <summary>
		/// Shop asset type of the photos this page shows and takes.
		/// </summary>
		private const string AssetType = "SHOP-PHOTO";

		private readonly ShopModel _shop;
		private readonly PhotoControl _photo_control;

		public ShopPhotoPage(IWindowContext window_context, ShopModel shop)
			: base(window_context, "#shop photos")
		{
			_shop = shop;
			_photo_control = new PhotoControl(window_context);
			_photo_control.SetShop(shop);
			_photo_control.Load<ShopAssetModel, ShopAssetService>(shop_asset => shop_asset.shop_id == shop.id && shop_asset.shop_asset_type == AssetType);
			var layout = new StackLayout { Padding = new Thickness(10), Spacing = 10 };
			layout.Children.Add(new TextButton(window_context)
			{
				Text = "#new photo".Translate(),
				ColorType = ColorType.Primary,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				ClickedCommand = new Command(_takePhoto),
			});
			layout.Children.Add(_photo_control);
			Content = new ScrollView { Content = layout };
		}

		public override async Task<MenuDefinition> GetMenuAsync()
		{
			return await MenuDefinition_Shop.GetAsync(_window_context, _shop);
		}

		private void _takePhoto()
		{
			if (!CameraHelper.IsCameraAvailable(_wrapper))
			{
				return;
			}
			_window_context.TakePhoto(async photo =>
			{
				if (photo == null)
				{
					return;
				}
				await _photo_control.HandlePhotoAsync<ShopAssetModel>(_shop.server_id, (PhotoFile)photo, shop_asset =>
				{
					shop_asset.shop_asset_name = "shop-photo";
					shop_asset.shop_asset_type = AssetType;
					shop_asset.shop_id = _shop.id;
				}, async shop_asset =>
				{
					shop_asset.user_id = _wrapper.AuthenticationDetails.CurrentUser.user_ids[() => _shop.server_id];
				}, async () => await _photo_control.SaveAsync());
			});
		}
	}
}
