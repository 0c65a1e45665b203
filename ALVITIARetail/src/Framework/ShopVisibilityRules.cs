/*
 * Checks shops against shop visibility rules for a source user and keeps one such rule set cached.
 * ShopVisibilityRulesCache returns its last ShopVisibilityRules while that set still matches the
 * current authenticated user, and builds a new one otherwise. MatchesTargetShopAsync returns true
 * for a null shop or when the shop visibility setting is off. Otherwise it passes the shop and the
 * per-rule matcher to the base class's _matchTargetModelAsync.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ALVITIA.Models;
using ALVITIA.Standard;

namespace ALVITIA.Framework
{
	public sealed class ShopVisibilityRulesCache
	{
		/// <summary>
		/// Only one entry is kept, so switching users replaces the previous rule set instead of
		/// adding another.
		/// </summary>
		private ShopVisibilityRules _previous_rules;

		public ShopVisibilityRules GetCurrentVisibilityRules(Wrapper wrapper)
		{
			var current_user = wrapper.AuthenticationDetails.CurrentUser;
			if (_previous_rules != null && _previous_rules.MatchesSourceUser(current_user))
				return _previous_rules;

			_previous_rules = new ShopVisibilityRules(wrapper, current_user);
			return _previous_rules;
		}
	}

	public sealed class ShopVisibilityRules : VisibilityRulesWithSourceUser<ShopVisibilityModel>
	{
		public ShopVisibilityRules(Wrapper wrapper, IUser source_user) : base(wrapper, source_user) { }
		protected override System.Collections.Generic.IReadOnlyList<ShopVisibilityModel> _getAllRules()
		{
			return _wrapper.Get<ShopVisibilityService>().GetAll(10000);
		}

		private Task<bool> _matchTargetModelAgainstRuleAsync(ShopModel shop, ShopVisibilityModel rule)
		{
			// All eleven target criteria must accept the shop's corresponding field, and && stops
			// at the first mismatch. Unlike the operation group rules, there is no server check
			// here.
			var is_match = rule.target_shop_account_id.Match(shop.shop_account_id) &&
			               rule.target_shop_channel.Match(shop.shop_channel) &&
			               rule.target_shop_channel_cluster.Match(shop.shop_channel_cluster) &&
			               rule.target_shop_name.Match(shop.shop_name) &&
			               rule.target_shop_addr_zip.Match(shop.shop_addr_zip) &&
			               rule.target_shop_addr_city.Match(shop.shop_addr_city) &&
			               rule.target_shop_addr_country_id.Match(shop.shop_addr_country_id) &&
			               rule.target_shop_param1.Match(shop.shop_param1) &&
			               rule.target_shop_param2.Match(shop.shop_param2) &&
			               rule.target_shop_param3.Match(shop.shop_param3) &&
			               rule.target_shop_param4.Match(shop.shop_param4);
			return Task.FromResult(is_match);
		}

		public async Task<bool> MatchesTargetShopAsync(ShopModel target_model, Predicate<ShopVisibilityModel> predicate_permissions, List<string> debug = null)
		{
			if (target_model == null)
				return true;

			var is_enabled = _wrapper.Settings().GetOrEnsureExists(new SettingsKey("visibility.shop.enabled"), () => true);
			if (!is_enabled)
				return true;

			return await _matchTargetModelAsync(target_model, predicate_permissions, _matchTargetModelAgainstRuleAsync, debug);
		}
	}
}
