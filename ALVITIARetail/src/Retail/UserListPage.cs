using System.Collections.Generic;
using System.Threading.Tasks;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
	/// <summary>
	/// The app's users (read only, with search).
	/// </summary>
	[DefaultPagePermissions("user-appuser")]
	public sealed class UserListPage : ListPage
	{
		public UserListPage(IWindowContext window_context)
			: base(window_context, "#users", Tables.GetTableName(typeof(UserModel)))
		{
		}

		protected override bool _isSearchEnabled => true;

		protected override bool _shouldShowButtonNew() => false;

		protected override Task<string> _getTextNoResultsFoundAsync() => Task.FromResult("#no users found!");

		protected override Task<IReadOnlyList<Item>> _updateListInternalAsync()
		{
			return Task.FromResult<IReadOnlyList<Item>>(ListItemHelper.UnWrapList(_wrapper.Get<UserService>().GetAll()));
		}
	}
}
