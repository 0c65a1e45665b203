using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Standard;

namespace ALVITIA.Retail
{
	/// <summary>
	/// The user's to-dos over all shops: open and done request and ticket issues.
	/// </summary>
	public sealed class TodoListPage : TodoBaseListPage
	{
		public TodoListPage(IWindowContext window_context, TodoCache todo_cache, IUser user)
			: base(window_context, todo_cache, user, "#todo page")
		{
		}

		protected override TodoBaseListPageConfiguration _createConfiguration(TodoListType type)
		{
			return new TodoListPageConfiguration(_window_context, this, _todo_cache, type);
		}

		protected override BasePageControl _recreatePageWithDifferentCache(TodoCache todo_cache, IUser user)
		{
			return new TodoListPage(_window_context, todo_cache, user);
		}
	}
}
