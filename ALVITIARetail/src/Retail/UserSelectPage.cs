using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
	/// <summary>
	/// Picks a user: the app's users with search; a tap runs UserSelectedCommand with that user
	/// (the caller navigates back).
	/// </summary>
	public sealed class UserSelectPage : ListPage
	{
		public AsyncCommand<UserSelectedEventArgs> UserSelectedCommand { get; set; }

		public UserSelectPage(IWindowContext window_context)
			: base(window_context, "#select user", Tables.GetTableName(typeof(UserModel)))
		{
		}

		protected override bool _isSearchEnabled => true;

		protected override bool _shouldShowButtonNew() => false;

		protected override Task<string> _getTextNoResultsFoundAsync() => Task.FromResult("#no users found!");

		protected override Task<IReadOnlyList<Item>> _updateListInternalAsync()
		{
			return Task.FromResult<IReadOnlyList<Item>>(ListItemHelper.UnWrapList(_wrapper.Get<UserService>().GetAll()));
		}

		protected override bool _viewValue(Item item, out Type page_type, out Func<BasePageControl> page_func)
		{
			page_type = null;
			page_func = null;
			if (item is TableItem<UserModel> user_item && UserSelectedCommand != null)
			{
				Tasks.Forget(UserSelectedCommand.ExecuteAsync(new UserSelectedEventArgs(user_item.Payload)));
			}
			return false;
		}
	}
}
