using System.Collections.Generic;
using ALVITIA.Standard;
using System;
using ALVITIA.Models;

namespace ALVITIA.Framework
{
	public sealed class UserVisibilityRules : VisibilityRulesWithSourceUser<UserVisibilityModel>
	{
		public UserVisibilityRules(Wrapper wrapper, IUser source_user)
			: base(wrapper, source_user)
		{
		}

		protected override IReadOnlyList<UserVisibilityModel> _getAllRules()
		{
			// Rules are fetched with a cap of 10000, so any rules beyond that count are not
			// considered.
			return _wrapper.Get<UserVisibilityService>().GetAll(10000);
		}

		[Obsolete("Wont work properly with 'UserModel'. Use MatchesTargetUser with 'User' object.")]
		bool _matchTargetModelAgainstRule(UserModel user, UserVisibilityModel rule)
		{
			return
			(
				rule.target_user_company.Match(user.user_company) &&
				rule.target_user_role.Match(user.user_role) &&
				rule.target_division_id.Match(user.user_division_ids) &&
				rule.target_division_cluster_id.Match(user.user_division_cluster_ids) &&
				rule.target_division_sub_id.Match(user.user_division_sub_ids)
			);
		}

		/// <summary>
		/// Company and role are matched against the user's companies and roles; the three division
		/// lists must each match too.
		/// </summary>
		bool _matchTargetModelAgainstRule(User user, UserVisibilityModel rule)
		{
			return
			(
				rule.target_user_company.Match(user.Companies) &&
				rule.target_user_role.Match(user.Roles) &&
				rule.target_division_id.Match(user.user_division_ids) &&
				rule.target_division_cluster_id.Match(user.user_division_cluster_ids) &&
				rule.target_division_sub_id.Match(user.user_division_sub_ids)
			);
		}

		/// <summary>
		/// Same flow as MatchesTargetUser, but matches on UserModel company and role fields instead
		/// of the user's companies and roles.
		/// </summary>
		[Obsolete("Wont work properly with 'UserModel'. Use MatchesTargetUser with 'User' object.")]
		public bool MatchesTargetUserAsync(UserModel target_model, Predicate<UserVisibilityModel> predicate_permissions, List<string> debug = null)
		{
			// is target a user?
			if (target_model == null) return true;

			// is user-based visibility rule activated?
			if (!(bool)_wrapper.Settings().GetOrEnsureExists(
				(SettingsKey)"visibility.user.enabled",
				() => (SettingsValue)true,
				new SettingsStorageParameters()
				{
					Priority = SettingsPriority.UseFirst,
					Storage = SettingsStorage.SharedDeviceSetting
				}))
			{
				// With the setting off, every user counts as visible; the setting is created as
				// true when absent.
				return true;
			}

			// ok!
			return _matchTargetModel(target_model, predicate_permissions, _matchTargetModelAgainstRule, debug);
		}

		/// <summary>
		/// A null target is always visible, and so is any target while user visibility is switched
		/// off.
		/// </summary>
		public bool MatchesTargetUser(User target_model, Predicate<UserVisibilityModel> predicate_permissions, List<string> debug = null)
		{
			// is target a user?
			if (target_model == null) return true;

			// is user-based visibility rule activated?
			if (!(bool)_wrapper.Settings().GetOrEnsureExists(
				(SettingsKey)"visibility.user.enabled",
				() => (SettingsValue)true,
				new SettingsStorageParameters()
				{
					Priority = SettingsPriority.UseFirst,
					Storage = SettingsStorage.SharedDeviceSetting
				}))
			{
				// Visibility is allowed here, not denied, so switching the setting off lifts all
				// user restrictions.
				return true;
			}

			// ok!
			return _matchTargetModel(target_model, predicate_permissions, _matchTargetModelAgainstRule, debug);
		}
	}
}
