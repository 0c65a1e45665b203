using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Standard;

namespace ALVITIA.Retail
{
	/// <summary>
	/// Service for the contacts of shops.
	/// </summary>
	public class ShopContactService : AbstractService<ShopContactModel>
	{
		/// <summary>
		/// The contacts of the shop; with the default server id, those of every server.
		/// </summary>
		public IReadOnlyList<ShopContactModel> GetByShopID(ServerIdentifier server_id, RowIdentifier shop_id)
		{
			var contacts = _getSelect().Where(row => row.shop_id == shop_id).ExecuteQuery();
			if (server_id != default)
			{
				contacts = contacts.Where(row => row.server_id == server_id).ToImmutableArray();
			}
			return contacts;
		}
	}
}
