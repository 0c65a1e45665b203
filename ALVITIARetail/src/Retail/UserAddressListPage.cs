using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
	/// <summary>
	/// The user's addresses; one opens its edit page.
	/// </summary>
	[DefaultPagePermissions("user-appuser")]
	public sealed class UserAddressListPage : ListPage
	{
		public UserAddressListPage(IWindowContext window_context)
			: base(window_context, "#user_addresses", Tables.GetTableName(typeof(UserAddressModel)))
		{
		}

		protected override bool _isSearchEnabled => false;

		protected override bool _shouldShowButtonNew() => false;

		protected override Task<string> _getTextNoResultsFoundAsync() => Task.FromResult("#no user_addresses found!");

		protected override Task<IReadOnlyList<Item>> _updateListInternalAsync()
		{
			return Task.FromResult<IReadOnlyList<Item>>(ListItemHelper.UnWrapList(_wrapper.Get<UserAddressService>().GetAll()));
		}

		protected override bool _viewValue(Item item, out Type page_type, out Func<BasePageControl> page_func)
		{
			if (base._viewValue(item, out page_type, out page_func))
			{
				return true;
			}
			if (item is TableItem<UserAddressModel> address_item)
			{
				page_type = typeof(UserAddressEditPage);
				page_func = () => new UserAddressEditPage(_window_context, EditPageMode.Edit, address_item.Payload);
				return true;
			}
			return false;
		}
	}
}
