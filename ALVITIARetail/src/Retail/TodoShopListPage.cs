using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Standard;

namespace ALVITIA.Retail
{
	/// <summary>
	/// The user's to-dos of one shop: its open and done request and ticket issues.
	/// </summary>
	public sealed class TodoShopListPage : TodoBaseListPage
	{
		private readonly ShopModel _shop;

		public TodoShopListPage(IWindowContext window_context, ShopModel shop, TodoCache todo_cache, IUser user)
			: base(window_context, todo_cache, user, "#todo page shop")
		{
			_shop = shop;
		}

		public override async Task<MenuDefinition> GetMenuAsync()
		{
			return await MenuDefinition_Shop.GetAsync(_window_context, _shop);
		}

		protected override TodoBaseListPageConfiguration _createConfiguration(TodoListType type)
		{
			return new TodoListPageConfiguration(_window_context, this, _todo_cache, type, () => _shop);
		}

		protected override BasePageControl _recreatePageWithDifferentCache(TodoCache todo_cache, IUser user)
		{
			return new TodoShopListPage(_window_context, _shop, todo_cache, user);
		}
	}
}
