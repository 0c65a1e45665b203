using System;
using System.Linq;
using ALVITIA.Models;

namespace ALVITIA.Retail
{
	public partial class DeprecatedInquiryPostoolLimit
	{
		private static readonly TypePostoolCluster[] _groups = { Group_HQs, Group_SlimMedium, Group_Large, Group_IT_Table, Group_FlagshipTerminal, Group_ConciergeTable };

		/// <summary>
		/// The shop's module limits without any inquiry: per cluster the POS tools the shop holds
		/// against the cluster's maximum, and Total = the shop's maximum module count minus all
		/// its modules. The limits depend on the shop's reqshop level (the best of the letters A-E
		/// among its criteria, e.g. "C,B" gives B) and cluster (OPERATOR when its channel cluster
		/// says so, else OPEN_MARKET). Null for a shop without a level: nothing is filtered then.
		/// </summary>
		private InquiryPostoolLimits InquiryPostoolLimit(ShopModel shop)
		{
			var level = (shop.shop_criteria ?? string.Empty)
				.Split(new[] { ',', ';', ' ', '|' }, StringSplitOptions.RemoveEmptyEntries)
				.Select(token => token.Trim().ToUpperInvariant())
				.Where(token => token.Length == 1 && token[0] >= 'A' && token[0] <= 'E')
				.OrderBy(token => token)
				.FirstOrDefault();
			if (level == null)
			{
				return null;
			}
			var cluster = string.Equals(shop.shop_channel_cluster?.Trim(), "OPERATOR", StringComparison.OrdinalIgnoreCase) ? ShopCluster.OPERATOR : ShopCluster.OPEN_MARKET;

			var limits = new InquiryPostoolLimits { shop_criteria = shop.shop_criteria };
			var postools = _wrapper.Get<PostoolService>().GetByShopID(shop.server_id, shop.id);
			var modules = 0;
			foreach (var group in _groups)
			{
				var count = postools.Count(postool => group.Contains(postool.type_postool_id));
				modules += count;
				limits.ByTypePostoolCluster[group] = new IntegerWithLimit
				{
					Value = count,
					Limit = _type_postool_id_max_module_count.TryGetValue((level, cluster, group), out var max) ? max : 0,
				};
			}
			limits.Total = (_type_postool_id_max_module_count_total.TryGetValue((level, cluster), out var max_total) ? max_total : 0) - modules;
			limits.messages.Add($"reqshop level {level}, shop cluster {cluster}, {modules} modules in the shop");
			return limits;
		}
	}
}
