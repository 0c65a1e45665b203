/*
 * Lists the files attached to one shop, fetched from ShopFileService by the shop's server and shop
 * ids, with no new button or search. Viewing an item first defers to the base page. When that
 * fails, a shop-file row is opened externally from its stored file guid or shop asset guid.
 */
using System.Collections.Generic;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using System.Threading.Tasks;
using ALVITIA.Services;

namespace ALVITIA.Retail
{
	public class ShopFileListPage : ListPage
	{
		readonly ShopModel _shop;

		public ShopFileListPage(IWindowContext window_context, ShopModel shop) : base(window_context, "#shop_files")
		{
			_shop = shop;
		}

		public override async Task<MenuDefinition> GetMenuAsync()
		{
			return await MenuDefinition_Shop.GetAsync(_window_context, _shop);
		}

		protected override bool _shouldShowButtonNew()
		{
			return false;
		}

		protected override Task<string> _getTextSuccessAsync()
		{
			return Task.FromResult("#shop_files (".Translate() + _shop.shop_name + ")");
		}

		protected override Task<string> _getTextNoResultsFoundAsync()
		{
			return Task.FromResult("#no shop_files found!");
		}

		/// <summary>
		/// When the base view succeeds, its result and out values pass through unchanged. Otherwise
		/// the method still reports false after any external open.
		/// </summary>
		protected override bool _viewValue(Item item, out System.Type page_type, out System.Func<BasePageControl> page_func)
		{
			bool result = base._viewValue(item, out page_type, out page_func);

			if(!result)
			{
				if(item is TableItem<ShopFileModel> table_item)
				{
					ShopFileModel model = table_item.Payload;
					// Both guids are checked independently, so a row with both set opens two
					// files, using the same title and mime for each.
					if(!string.IsNullOrEmpty(model.shop_file_file_guid))
						FileOpenHelper.OpenFileExternal<FileModel>(_window_context, model.shop_file_file_guid, model.shop_file_title, model.shop_file_mime);
					if(!string.IsNullOrEmpty(model.shop_file_shop_asset_guid))
						FileOpenHelper.OpenFileExternal<ShopAssetModel>(_window_context, model.shop_file_shop_asset_guid, model.shop_file_title, model.shop_file_mime);
				}
				result = false;
			}

			return result;
		}


		protected override async Task<IReadOnlyList<Item>> _updateListInternalAsync()
		{
			IReadOnlyList<ShopFileModel> models = null;

			if (_shop != null)
				models = Wrapper.Get<ShopFileService>().GetByShopID(_shop.server_id, _shop.id);

			return models.UnWrapList();
		}
		protected override bool _isSearchEnabled => false;
	}
}
