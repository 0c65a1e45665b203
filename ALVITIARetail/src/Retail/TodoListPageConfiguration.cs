using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
	/// <summary>
	/// One tab of a to-do page: the request and ticket issues the to-do cache marks as to-do
	/// (open tab) or not (done tab), of one shop when a shop is given; an issue opens its edit
	/// page.
	/// </summary>
	public sealed class TodoListPageConfiguration : TodoBaseListPageConfiguration
	{
		private readonly Func<ShopModel> _shop_func;

		/// <summary>
		/// The shop is read when the list loads (the page creates its lists in its base constructor,
		/// before its own fields are set); a null function or shop lists all shops.
		/// </summary>
		public TodoListPageConfiguration(IWindowContext window_context, BasePageControl page, TodoCache todo_cache, TodoListType type, Func<ShopModel> shop_func = null)
			: base(window_context, page, todo_cache, type)
		{
			_shop_func = shop_func;
		}

		private ShopModel _shop => _shop_func?.Invoke();

		protected override Task<string> _getTextNoResultsFoundAsync() => Task.FromResult(_type == TodoListType.OPEN ? "#no open todos" : "#no done todos");

		protected override Task<IReadOnlyList<Item>> _updateListInternalAsync()
		{
			var open = _type == TodoListType.OPEN;
			var requests = (open ? _todo_cache.RequestTodoYesUniqueIds : _todo_cache.RequestTodoNoUniqueIds).ToImmutableHashSet();
			var tickets = (open ? _todo_cache.TicketTodoYesUniqueIds : _todo_cache.TicketTodoNoUniqueIds).ToImmutableHashSet();

			var items = new List<Item>();
			items.AddRange(_wrapper.Get<RequestIssueService>().GetAll()
				.Where(issue => requests.Contains((long)issue.unique_key) && _isOfShop(issue.server_id, issue.request_issue_shop_id))
				.Select(issue => new TableItem<RequestIssueModel>(issue)));
			items.AddRange(_wrapper.Get<TicketIssueService>().GetAll()
				.Where(issue => tickets.Contains((long)issue.unique_key) && _isOfShop(issue.server_id, issue.ticket_issue_shop_id))
				.Select(issue => new TableItem<TicketIssueModel>(issue)));
			return Task.FromResult<IReadOnlyList<Item>>(items);
		}

		protected override bool _viewValue(Item item, out Type page_type, out Func<BasePageControl> page_func)
		{
			if (base._viewValue(item, out page_type, out page_func))
			{
				return true;
			}
			if (item is TableItem<RequestIssueModel> request_item)
			{
				var issue = request_item.Payload;
				page_type = typeof(RequestIssueEditPage);
				page_func = () => new RequestIssueEditPage(_window_context, _shopOf(issue.server_id, issue.request_issue_shop_id), issue);
				return true;
			}
			if (item is TableItem<TicketIssueModel> ticket_item)
			{
				var issue = ticket_item.Payload;
				page_type = typeof(TicketIssueEditPage);
				page_func = () => new TicketIssueEditPage(_window_context, _shopOf(issue.server_id, issue.ticket_issue_shop_id), issue);
				return true;
			}
			return false;
		}

		private bool _isOfShop(ServerIdentifier server_id, RowIdentifier shop_id)
		{
			return _shop == null || (_shop.server_id == server_id && _shop.id == shop_id);
		}

		private ShopModel _shopOf(ServerIdentifier server_id, RowIdentifier shop_id)
		{
			return _shop ?? _wrapper.Get<ShopService>().GetById(server_id, shop_id);
		}
	}
}
