using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

using ALVITIA.Framework;


using ALVITIA.Models;

namespace ALVITIA.Retail {
	public class RequestOrderlimitGroupService : AbstractService<RequestOrderlimitGroupModel> {

		internal ImmutableArray<string> ResolveGroups(string table_name, string s) {
			// Empty entries from doubled or trailing commas are dropped, so "A,,B," yields A and
			// B; null input yields an empty result.
			var groups = (s ?? string.Empty).Split(',').Where(i => i.Length != 0).ToArray();
			var result = new List<string>();
			foreach (var item in groups) {
				// Entries with no letter, such as plain numeric ids, are added to the result
				// as they are.
				if (item.Any(char.IsLetter)) {//if they are entity group names then convert them into entity ids
					// "ALL" takes every group of the table instead of matching by name.
					var stock_groups = item == "ALL" ? CachedData.GetBy(q => q.request_orderlimit_group_table_name == table_name).ToImmutableArray() : CachedData.GetBy(q => q.request_orderlimit_group_table_name == table_name && q.request_orderlimit_group_name == item).ToImmutableArray();
					if (stock_groups.Length > 0) {
						// Each group's comma-separated id list is flattened, so groups "1,2" and
						// "3" give 1, 2, 3; duplicates are kept.
						var ids = stock_groups.Select(q => q.request_orderlimit_group_entity_ids).SelectMany(ids => (ids ?? string.Empty).Split(',').Where(i => i.Length != 0)).ToArray();
						Log.Debug($"Resolved orderlimit group '{item}' of table '{table_name}' to '{ids.Join(",")}' ");
						result.AddRange(ids);
					} else {
						// An unknown group is logged and skipped, not thrown.
						Log.Fatal($"Could not resolve orderlimit group '{item}' of table '{table_name}'.");
					}
				} else {
					result.Add(item);
				}
			}
			return result.ToImmutableArray();
		}
	}
}
