using System.Collections.Generic;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Standard;

namespace ALVITIA.Retail
{
	/// <summary>
	/// Search shortcuts of the home page and the shop search: a term that is a POS tool serial or a
	/// product IMEI (typed or scanned) finds that device on any server instead of searching shops.
	/// </summary>
	public static class ShopSearchHelper
	{
		/// <summary>
		/// True when the term names a device. Its row is added to result (when given); with
		/// allow_jump the device's shop page opens.
		/// </summary>
		public static async Task<bool> SearchShortcutAsync(IWindowContext window_context, string search_term, bool allow_jump, List<Item> result = null)
		{
			var term = search_term?.Trim();
			if (string.IsNullOrEmpty(term))
			{
				return false;
			}

			var wrapper = window_context.Wrapper;
			foreach (var server in wrapper.Get<ServerService>().GetAll())
			{
				ShopModel shop = null;
				var postool = wrapper.Get<PostoolService>().GetBySerial(server.ServerId, term);
				if (postool != null)
				{
					result?.Add(new TableItem<PostoolModel>(postool));
					shop = postool.GetShop();
				}
				else
				{
					var product = wrapper.Get<ProductService>().GetByImei(server.ServerId, term);
					if (product == null)
					{
						continue;
					}
					result?.Add(new TableItem<ProductModel>(product));
					shop = product.GetShop();
				}

				if (allow_jump && shop != null)
				{
					await window_context.GetNavigation().NavigateToAsync(new ShopPage(window_context, shop));
				}
				return true;
			}
			return false;
		}
	}
}
