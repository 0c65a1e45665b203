using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Standard;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
	/// <summary>
	/// One competitor POS tool of a shop with its photos; "new photo" (or TakePhotoOnLoad) takes a
	/// photo that is stored as a shop asset of the tool. Saving stores the row and its photos.
	/// </summary>
	[DefaultPagePermissions("competitor-appuser")]
	public sealed class CompetitorPostoolEditPage : EditPage<CompetitorPostoolModel>
	{
		/// <summary>
		/// Shop asset type of the tool's photos; the edit mode loads the photos by it.
		/// </summary>
		private const string AssetType = "COMPETITOR-POSTOOL";

		private readonly PhotoControl _photo_control;
		private readonly TextButton _button_save;

		public bool TakePhotoOnLoad { get; set; }

		public CompetitorPostoolEditPage(IWindowContext window_context, EditPageMode mode, CompetitorPostoolModel competitor_postool, bool can_pickup = true, bool can_deliver = true)
			: base(window_context, mode, "#competitor_postool")
		{
			_row = competitor_postool;
			_photo_control = new PhotoControl(window_context);
			_photo_control.SetShop(competitor_postool?.GetShop());
			_button_save = new TextButton(window_context) { Text = "#save".Translate(), ColorType = ColorType.Success, HorizontalOptions = LayoutOptions.FillAndExpand };
			var layout = new StackLayout { Padding = new Thickness(10), Spacing = 10 };
			layout.Children.Add(_photo_control);
			layout.Children.Add(new TextButton(window_context) { Text = "#new photo".Translate(), ColorType = ColorType.Primary, HorizontalOptions = LayoutOptions.FillAndExpand, ClickedCommand = new Command(_takePhoto) });
			layout.Children.Add(_button_save);
			Content = new ScrollView { Content = layout };
		}

		protected override TextButton base_button_save => _button_save;

		public override Task InitializeCreateModeAsync() => Task.CompletedTask;

		public override Task InitializeEditModeAsync()
		{
			_photo_control.Load<ShopAssetModel, ShopAssetService>(shop_asset => shop_asset.shop_asset_type == AssetType && shop_asset.competitor_postool_id == _row.id);
			return Task.CompletedTask;
		}

		public override async Task SaveAsync()
		{
			await _row.SaveAsync();
			await _photo_control.ApplyAsync<ShopAssetModel>(shop_asset =>
			{
				shop_asset.shop_id = _row.competitor_postool_shop_id;
				shop_asset.competitor_id = _row.competitor_postool_competitor_id;
				shop_asset.competitor_postool_id = _row.id;
			});
			await _photo_control.SaveAsync();
			await _window_context.GetNavigation().NavigateBackAsync();
		}

		public override async Task<MenuDefinition> GetMenuAsync()
		{
			return await MenuDefinition_Shop.GetAsync(_window_context, _row?.GetShop());
		}

		protected override void WhenAppeared()
		{
			if (TakePhotoOnLoad)
			{
				TakePhotoOnLoad = false;
				_takePhoto();
			}
			base.WhenAppeared();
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
				await _photo_control.HandlePhotoAsync<ShopAssetModel>(_row.server_id, (PhotoFile)photo, shop_asset =>
				{
					shop_asset.shop_asset_name = "competitor-postool";
					shop_asset.shop_asset_type = AssetType;
				}, async shop_asset =>
				{
					_row.competitor_postool_shop_asset_guid = shop_asset.guid;
					shop_asset.user_id = _wrapper.AuthenticationDetails.CurrentUser.user_ids[() => _row.server_id];
				});
			});
		}
	}
}
