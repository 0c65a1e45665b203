/*
 * Hides type-postools from an inquiry's list when the shop's per-cluster or total postool limits
 * leave no room. Each cluster stores only a config key and parses its id list from ConfigService
 * on every access. Load logs the cached config and maps every configured type-postool id to its
 * cluster. FilterTypePostools gets the shop's limits and the shop's postools, then keeps only the
 * entries that _shouldTypePostoolBeVisible accepts. Two tables keyed by reqshop level and
 * ShopCluster hold the maximum total module count and the maximum count per cluster, and clusters
 * compare only by a per-instance counter.
 */
using ALVITIA.AppFramework;
using ALVITIA.Diagnostics;
using ALVITIA.Framework;
using ALVITIA.Localizations;
using ALVITIA.Models;
using ALVITIA.Logging;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using ALVITIA.Standard;
using BaseModel = ALVITIA.DatabaseSchema.Model;

namespace ALVITIA.Retail
{
	/**
	 * This is the deprecated service for postool limits in inquiry selections. It is still needed for legacy inquiries, because they were created before the introduction of pool-work.
	 */
	public partial class DeprecatedInquiryPostoolLimit : BaseService
	{
		/// <summary>
		/// The mapping is never cleared, so ids dropped from config after an earlier Load keep
		/// their old cluster; re-running Load only adds or overwrites entries.
		/// </summary>
		protected override void Load()
		{
			foreach (var _config in Wrapper.Get<ConfigService>().CachedData.GetAll())
			{
				Log.Debug("_config: key: " + _config.config_key + ", value: " + _config.config_value);
			}

			// build maps for quick access:

			foreach (var type_postool_id in Group_HQs.ToArray()) _type_postool_id_mapping[type_postool_id] = Group_HQs;
			// Each ToArray re-reads and re-parses the cluster's config value. An id listed in
			// several clusters keeps the cluster of the last loop that lists it, so an id in both
			// the HQ and Large lists ends up mapped to Group_Large.
			foreach (var type_postool_id in Group_SlimMedium.ToArray()) _type_postool_id_mapping[type_postool_id] = Group_SlimMedium;
			foreach (var type_postool_id in Group_Large.ToArray()) _type_postool_id_mapping[type_postool_id] = Group_Large;
			foreach (var type_postool_id in Group_IT_Table.ToArray()) _type_postool_id_mapping[type_postool_id] = Group_IT_Table;
			foreach (var type_postool_id in Group_FlagshipTerminal.ToArray()) _type_postool_id_mapping[type_postool_id] = Group_FlagshipTerminal;
			foreach (var type_postool_id in Group_ConciergeTable.ToArray()) _type_postool_id_mapping[type_postool_id] = Group_ConciergeTable;

			// The group's ToString re-reads config as well, so the logged ids reflect config at
			// logging time.
			foreach (var (type_postool_id, group) in _type_postool_id_mapping)
			{
				Log.Debug($"type_postool_id_mapping: key: {type_postool_id}, value: {group.ToString()}");
			}
		}

		/**
		 * From a given list of type-postools, filter those which should be removed from the list (visually removed from the inquiry-create screen)
		 */
		internal IReadOnlyList<ListTypePostoolModel> FilterTypePostools(
			InquiryModel inquiry,
			IReadOnlyList<ListTypePostoolModel> type_postools
		)
		{
			// With no shop, or no computed limits, the input list is returned as it came in.
			var shop = inquiry.GetShop();
			if (shop != null)
			{
				// VERY IMPORTANT: we dont calculate the inquiry-postool-limit-object with the given inquiry, we calculate it without the inquiry. why? because or else we cannot filter the current inquiry's type-postool out of the list!
				var inquiry_postool_limit = InquiryPostoolLimit(shop);

				// get all postools in the shop
				var postools_in_shop = _wrapper.Get<PostoolService>().GetByShopID(shop.server_id, shop.id);

				if (inquiry_postool_limit != null)
				{
					// The limits are shown in a message box and logged before any filtering, so
					// this user sees the dialog on every call.
					if (_wrapper.AuthenticationDetails.CurrentUser.HasRole("root", "app-admin", "app-debug")) {
						Dialogs.OpenMessageBox(null, "Inquiry-Postool-Limit Debug", $"inquiry_postool_limit: {inquiry_postool_limit}");
						Log.Debug("[IPL] inquiry_postool_limit: {0}", inquiry_postool_limit);
					}

					// Filtering keeps the input order and produces a new ImmutableArray, which
					// replaces the reference that is returned.
					type_postools = type_postools.Where(type_postool => _shouldTypePostoolBeVisible(inquiry, type_postool, inquiry_postool_limit, postools_in_shop)).ToImmutableArray();
				}
			}

			return type_postools;
		}

		/**
		 * Determine whether the given type-postool should be shown or not in inquiry create view
		 */
		private bool _shouldTypePostoolBeVisible(
			InquiryModel inquiry,
			ListTypePostoolModel type_postool,
			InquiryPostoolLimits inquiry_postool_limit,
			IReadOnlyList<PostoolModel> postools_in_shop
		) {
			// get matching type_postool_group for our type_postool.
			// we also store the limits, so we can save some lines of code by extracting those values out of each clause in the foreach loop
			TypePostoolCluster group = null;
			// Both stay null together when no cluster matches, which is the case handled below.
			IntegerWithLimit limits = null;
			// The loop does not stop at the first hit, so if several clusters contain the id, the
			// last one the enumeration visits supplies the group and limits.
			foreach (var (type_postool_group, kvp_limits) in inquiry_postool_limit.ByTypePostoolCluster) {
				// Contains parses the cluster's config value again, so each type-postool costs one
				// parse per cluster in the limits.
				if (type_postool_group.Contains(type_postool.id)) {
					group       = type_postool_group;
					limits      = kvp_limits;
				}
			}

			// if no group found, show it
			if (group == null) {
				Log.Debug($"[IPL] Show type-postool #{type_postool.id} ({type_postool.type_postool_title}) because it has no inquiry-postool-limit");
				return true;
			}

			// Total is read as a count still available: zero or a negative value means reached.
			var total_limit_reached  = inquiry_postool_limit.Total <= 0;
			// only show postool if a postool of same module is free (to book)
			if (limits.Remaining <= 0) {
				// Only a realignpick inquiry gets past an exhausted cluster, and only when the
				// shop already has a postool whose type is in that cluster; the total limit is
				// ignored on this path. Example: Value=1, Limit=1 gives Remaining=0, and a shop
				// postool in the cluster makes the entry visible.
				if (inquiry.inquiry_action == "realignpick") {
					// Each shop postool's type id goes through group.Contains, which parses config
					// again per postool.
					bool is_there_already_a_module_in_the_same_cluster = postools_in_shop.Any(p => group.Contains(p.type_postool_id));

					if (is_there_already_a_module_in_the_same_cluster) {
						// YES
						Log.Debug($"[IPL] Show type-postool #{type_postool.id} ({type_postool.type_postool_title}) because the shop already has one (group limit: {limits}, total limit is {(total_limit_reached ? "reached":"not reached")}, but total limit doesnt matter because of realignpick).");
						return true;
					// no
					} else {
						Log.Debug($"[IPL] Don't show type-postool #{type_postool.id} ({type_postool.type_postool_title}) because the group limit is {limits} (the total limit is {(total_limit_reached ? "reached":"not reached")} but that doesnt matter because the group limit is not okay)");
						return false;
					}
				}
				// For any other inquiry action an exhausted cluster hides the entry, whatever the
				// total.
				Log.Debug($"[IPL] Don't show type-postool #{type_postool.id} ({type_postool.type_postool_title}) because the group limit is {limits} (the total limit is {(total_limit_reached ? "reached":"not reached")} but that doesnt matter because the group limit is not okay)");
				return false;
			} else if (total_limit_reached) {
				// The cluster has room but the total does not. Example: Remaining=1 and Total=0
				// hide the entry.
				Log.Debug($"[IPL] Dont show type-postool #{type_postool.id} ({type_postool.type_postool_title}) even though the group limit is {limits} because the total limit is reached");
				return false;
			}

				// Reached only when Remaining > 0 and Total > 0.
				Log.Debug($"[IPL] Show type-postool #{type_postool.id} ({type_postool.type_postool_title}) because the group limit is {limits} and the total limit is not reached yet");
				return true;

		}

		// exposed mappings

		private readonly Dictionary<RowIdentifier, TypePostoolCluster> _type_postool_id_mapping = new Dictionary<RowIdentifier, TypePostoolCluster>();

		// Reqshop_level, ShopCluster, max. total module count in shops with given Reqshop_level and ShopCluster
		private readonly Dictionary<(string max_reqshop_level, ShopCluster shop_cluster), int> _type_postool_id_max_module_count_total = new Dictionary<(string max_reqshop_level, ShopCluster shop_cluster), int>
		{
			// The key is the reqshop level letter and the shop cluster; both clusters share the
			// same value at every level, and levels D and E allow 0.
			[("A", ShopCluster.OPEN_MARKET)] = 2,
			[("A", ShopCluster.OPERATOR)] = 2,

			[("B", ShopCluster.OPEN_MARKET)] = 2,
			[("B", ShopCluster.OPERATOR)] = 2,

			[("C", ShopCluster.OPEN_MARKET)] = 1,
			[("C", ShopCluster.OPERATOR)] = 1,

			[("D", ShopCluster.OPEN_MARKET)] = 0,
			[("D", ShopCluster.OPERATOR)] = 0,

			[("E", ShopCluster.OPEN_MARKET)] = 0,
			[("E", ShopCluster.OPERATOR)] = 0
		};

		/**
		 * Reqshop_level, type-postools-ShopCluster, module_count for that type-postool-cluster in shops with given Reqshop_level and ShopCluster
		 */
		private readonly Dictionary<(string max_reqshop_level, ShopCluster shop_cluster, TypePostoolCluster group), int> _type_postool_id_max_module_count = new Dictionary<(string max_reqshop_level, ShopCluster shop_cluster, TypePostoolCluster group), int>
		{
			// All 60 combinations (5 levels, 2 shop clusters, 6 groups) are present. The group
			// part of the key matches by cluster instance identity, so only these static Group_
			// instances hit. Example: ("A", OPEN_MARKET, Group_IT_Table) gives 99, while ("A",
			// OPERATOR, Group_IT_Table) gives 0.
			[("A", ShopCluster.OPEN_MARKET, Group_HQs)]                = 1,
			[("A", ShopCluster.OPEN_MARKET, Group_SlimMedium)]       = 1,
			[("A", ShopCluster.OPEN_MARKET, Group_Large)]            = 1,
			[("A", ShopCluster.OPEN_MARKET, Group_IT_Table)]         = 99,
			[("A", ShopCluster.OPEN_MARKET, Group_FlagshipTerminal)] = 0,
			[("A", ShopCluster.OPEN_MARKET, Group_ConciergeTable)]       = 0,

			[("A", ShopCluster.OPERATOR, Group_HQs)]                = 1,
			[("A", ShopCluster.OPERATOR, Group_SlimMedium)]       = 1,
			[("A", ShopCluster.OPERATOR, Group_Large)]            = 1,
			[("A", ShopCluster.OPERATOR, Group_IT_Table)]         = 0,
			[("A", ShopCluster.OPERATOR, Group_FlagshipTerminal)] = 0,
			[("A", ShopCluster.OPERATOR, Group_ConciergeTable)]       = 0,

			[("B", ShopCluster.OPEN_MARKET, Group_HQs)]                = 1,
			[("B", ShopCluster.OPEN_MARKET, Group_SlimMedium)]       = 1,
			[("B", ShopCluster.OPEN_MARKET, Group_Large)]            = 0,
			[("B", ShopCluster.OPEN_MARKET, Group_IT_Table)]         = 0,
			[("B", ShopCluster.OPEN_MARKET, Group_FlagshipTerminal)] = 0,
			[("B", ShopCluster.OPEN_MARKET, Group_ConciergeTable)]       = 0,

			[("B", ShopCluster.OPERATOR, Group_HQs)]                = 1,
			[("B", ShopCluster.OPERATOR, Group_SlimMedium)]       = 1,
			[("B", ShopCluster.OPERATOR, Group_Large)]            = 0,
			[("B", ShopCluster.OPERATOR, Group_IT_Table)]         = 0,
			[("B", ShopCluster.OPERATOR, Group_FlagshipTerminal)] = 0,
			[("B", ShopCluster.OPERATOR, Group_ConciergeTable)]       = 0,

			[("C", ShopCluster.OPEN_MARKET, Group_HQs)]                = 1,
			[("C", ShopCluster.OPEN_MARKET, Group_SlimMedium)]       = 0,
			[("C", ShopCluster.OPEN_MARKET, Group_Large)]            = 0,
			[("C", ShopCluster.OPEN_MARKET, Group_IT_Table)]         = 0,
			[("C", ShopCluster.OPEN_MARKET, Group_FlagshipTerminal)] = 0,
			[("C", ShopCluster.OPEN_MARKET, Group_ConciergeTable)]       = 0,

			[("C", ShopCluster.OPERATOR, Group_HQs)]                = 1,
			[("C", ShopCluster.OPERATOR, Group_SlimMedium)]       = 0,
			[("C", ShopCluster.OPERATOR, Group_Large)]            = 0,
			[("C", ShopCluster.OPERATOR, Group_IT_Table)]         = 0,
			[("C", ShopCluster.OPERATOR, Group_FlagshipTerminal)] = 0,
			[("C", ShopCluster.OPERATOR, Group_ConciergeTable)]       = 0,

			[("D", ShopCluster.OPEN_MARKET, Group_HQs)]                = 0,
			[("D", ShopCluster.OPEN_MARKET, Group_SlimMedium)]       = 0,
			[("D", ShopCluster.OPEN_MARKET, Group_Large)]            = 0,
			[("D", ShopCluster.OPEN_MARKET, Group_IT_Table)]         = 0,
			[("D", ShopCluster.OPEN_MARKET, Group_FlagshipTerminal)] = 0,
			[("D", ShopCluster.OPEN_MARKET, Group_ConciergeTable)]       = 0,

			[("D", ShopCluster.OPERATOR, Group_HQs)]                = 0,
			[("D", ShopCluster.OPERATOR, Group_SlimMedium)]       = 0,
			[("D", ShopCluster.OPERATOR, Group_Large)]            = 0,
			[("D", ShopCluster.OPERATOR, Group_IT_Table)]         = 0,
			[("D", ShopCluster.OPERATOR, Group_FlagshipTerminal)] = 0,
			[("D", ShopCluster.OPERATOR, Group_ConciergeTable)]       = 0,

			[("E", ShopCluster.OPEN_MARKET, Group_HQs)]                = 0,
			[("E", ShopCluster.OPEN_MARKET, Group_SlimMedium)]       = 0,
			[("E", ShopCluster.OPEN_MARKET, Group_Large)]            = 0,
			[("E", ShopCluster.OPEN_MARKET, Group_IT_Table)]         = 0,
			[("E", ShopCluster.OPEN_MARKET, Group_FlagshipTerminal)] = 0,
			[("E", ShopCluster.OPEN_MARKET, Group_ConciergeTable)]       = 0,

			[("E", ShopCluster.OPERATOR, Group_HQs)]                = 0,
			[("E", ShopCluster.OPERATOR, Group_SlimMedium)]       = 0,
			[("E", ShopCluster.OPERATOR, Group_Large)]            = 0,
			[("E", ShopCluster.OPERATOR, Group_IT_Table)]         = 0,
			[("E", ShopCluster.OPERATOR, Group_FlagshipTerminal)] = 0,
			[("E", ShopCluster.OPERATOR, Group_ConciergeTable)]       = 0
		};

		// STATIC CONFIGURATION

		// Type-Postool-Groups

		/**
		 * Group of Module Hq
		 */
		private static readonly TypePostoolCluster Group_HQs = new TypePostoolCluster("valteria.inquiry.limit.type-postool-group.hq");
		/// <summary>
		/// Only the config key is fixed here; the ids are read from ConfigService each time, so
		/// config changes show up in Contains and ToArray at once, but not in the mapping built by
		/// Load.
		/// </summary>
		private static readonly TypePostoolCluster Group_SlimMedium = new TypePostoolCluster("valteria.inquiry.limit.type-postool-group.slim-medium");
		private static readonly TypePostoolCluster Group_Large = new TypePostoolCluster("valteria.inquiry.limit.type-postool-group.large");

		private static readonly TypePostoolCluster Group_IT_Table = new TypePostoolCluster("valteria.inquiry.limit.type-postool-group.it-table");
		private static readonly TypePostoolCluster Group_FlagshipTerminal = new TypePostoolCluster("valteria.inquiry.limit.type-postool-group.flagship");
		private static readonly TypePostoolCluster Group_ConciergeTable = new TypePostoolCluster("valteria.inquiry.limit.type-postool-group.concierge");

		/**
		 * A cluster or group of type-postools (i.e. "the" HQ group or "the" SlimMedium group)
		 */
		public class TypePostoolCluster : IEquatable<TypePostoolCluster>
		{
			/// <summary>
			/// Holds the key passed to ConfigService.GetValue, not the id list.
			/// </summary>
			private readonly string config_value;

			// we use the rather simple increasing-counter method to generate ids for the hashCode and equals:
			private static int _id_max = 1;
			/// <summary>
			/// Each new instance takes the next counter value, starting at 1. Two clusters built
			/// with the same config key therefore still differ in Equals and GetHashCode.
			/// </summary>
			private readonly int _id = _id_max++;

			public TypePostoolCluster(string config_value) { this.config_value = config_value; }

			/// <summary>
			/// Splits on commas and drops empty pieces, so "12,3,,7" yields three pieces; they are
			/// sorted as numbers before joining with "#".
			/// </summary>
			private string _sorted_ids_joined => Wrappers.LatestInstance.Get<ConfigService>().GetValue(config_value).Split(
				new[] { ',' },
				StringSplitOptions.RemoveEmptyEntries
			).Select(s => s.ToLong()).OrderBy(i => i).Join("#");

			/// <summary>
			/// Recomputed on every access from the current config value, so each call returns a
			/// fresh, ascending array.
			/// </summary>
			private RowIdentifier[] type_postool_ids => Wrappers.LatestInstance.Get<ConfigService>().GetValue(config_value).Split(
					new[] { ',' },
					StringSplitOptions.RemoveEmptyEntries
				).Select(s => (RowIdentifier) s.ToLong()).OrderBy(i => i).ToArray();

			/// <summary>
			/// A linear search over a freshly parsed array.
			/// </summary>
			public bool Contains(RowIdentifier type_postool_id) => type_postool_ids.Contains(type_postool_id);
			public RowIdentifier[] ToArray() => type_postool_ids;

			/// <summary>
			/// Equality rests only on the instance counter, not on the configured ids.
			/// </summary>
			public bool Equals(TypePostoolCluster other) => other != null && other._id == _id;
			/// <summary>
			/// Any object that is not a TypePostoolCluster, and null, compares unequal.
			/// </summary>
			public override bool Equals(object obj) => Equals(obj as TypePostoolCluster);

			/// <summary>
			/// Uses the same counter as Equals, so the dictionaries keyed by cluster hash
			/// consistently.
			/// </summary>
			public override int GetHashCode() => _id;

			/// <summary>
			/// Lists the ids currently in config, ascending, comma-separated and wrapped in
			/// brackets.
			/// </summary>
			public override string ToString() => "[" + type_postool_ids.Join(",") + "]";
		}

		/// <summary>
		/// Second part of the keys in both limit tables.
		/// </summary>
		public enum ShopCluster
		{
			OPEN_MARKET,
			OPERATOR
		}

		public class InquiryPostoolLimits
		{
			/// <summary>
			/// Shown in the debug text only.
			/// </summary>
			public string shop_criteria { get; set; } = "";

			// the total count overall
			public int Total { get; set; } = 0;

			// count for each postool type
			public Dictionary<TypePostoolCluster, IntegerWithLimit> ByTypePostoolCluster { get; } = new Dictionary<TypePostoolCluster, IntegerWithLimit>();

			/// <summary>
			/// Multi-line text for the debug dialog and log. Each cluster line already ends in "\n"
			/// before Join(", "), so every line after the first starts with ", ".
			/// </summary>
			public override string ToString() =>
				$"InquiryPostoolLimits:\n" +
				$"\n" +
				$"shop_criteria={shop_criteria}\n" +
				$"\n" +
				$"Total={Total}\n" +
				$"\n" +
				$"ByTypePostools:\n" +
				$"\n" +
				$"{ByTypePostoolCluster.Select(kvp => kvp.Key?.ToString() + " => " + kvp.Value?.ToString() + "\n").Join(", ")}\n" +
				$"\n" +
				$"messages: {messages.Select(m => "- " + m).Join("\n")}";

			/// <summary>
			/// Appended after the limits in ToString, each one prefixed with "- ".
			/// </summary>
			public List<string> messages = new List<string>();

			public InquiryPostoolLimits()
			{
			}
		}

		/// <summary>
		/// A used count against its allowed maximum for one cluster.
		/// </summary>
		public class IntegerWithLimit
		{
			public int Value { get; set; } = 0;
			public int Limit { get; set; } = 0;
			/// <summary>
			/// Goes negative when Value exceeds Limit, e.g. Value=3, Limit=2 gives -1, which the
			/// visibility check treats like 0. With both defaults at 0, a fresh instance also
			/// yields 0 and hides its cluster.
			/// </summary>
			public int Remaining => Limit - Value;

			/// <summary>
			/// Used in the visibility log lines and in InquiryPostoolLimits' debug text.
			/// </summary>
			public override string ToString() => $"(Value={Value}, Limit={Limit}, Remaining={Remaining})";
		}
	}
}
