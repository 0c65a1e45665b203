/*
 * Decides whether a shop may see an FMS survey, using shop rules loaded once when the object is
 * built. MatchesTargetFmsSurvey first keeps the rules whose survey id and server fit the survey.
 * It then runs every ALLOW rule and after that every DENY rule against the shop, so a matching
 * DENY always overrides an ALLOW. Each rule field is compared through one of the _matches
 * overloads, where a rule field left empty or zero matches anything. The diagnostics object gets
 * one readable line per early exit and per evaluated rule.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text.RegularExpressions;
using ALVITIA.Models;
using ALVITIA.Standard;
using static ALVITIA.Framework.FrameworkSettings;

namespace ALVITIA.Framework
{
    public sealed class FmsSurveyShopRules
    {
        private readonly Wrapper _wrapper;
        /// <summary>
        /// User the rules were built for; MatchSourceUser compares it with another user's
        /// permissions.
        /// </summary>
        private readonly IUser _source_user;
        /// <summary>
        /// Up to 10000 rules, copied in the constructor; the list stays fixed for the life of the
        /// instance, so newer rules need a new instance.
        /// </summary>
        private readonly ImmutableArray<FmsSurveyShopModel> _rules;

        public FmsSurveyShopRules(Wrapper wrapper, IUser source_user)
        {
            _wrapper = wrapper;
            _source_user = source_user;

            var all = wrapper.Get<FmsSurveyShopService>().GetAll(10000);
            _rules = all.ToImmutableArray();
        }

        public int Count => _rules.Length;

        /// <summary>
        /// A null diagnostics object, a null survey or shop, or the visibility setting switched off
        /// each make the survey visible (true) without checking any rule, while a survey that has
        /// no rules at all is hidden (false).
        /// </summary>
        public bool MatchesTargetFmsSurvey(FmsSurveyModel fms_survey, ShopModel shop, FmsSurveyDiagnosticsVisibilityDetails diagnostics_details)
        {
            if (diagnostics_details == null)
            {
                return true;
            }

            if (fms_survey == null)
            {
                Log.RemoveLater($"match fms_survey_shop: fms_survey is null: {fms_survey}");
                diagnostics_details.Add("fms_survey is null ??");
                return true;
            }

            if (shop == null)
            {
                Log.RemoveLater($"match fms_survey_shop: shop is null: {shop}");
                diagnostics_details.Add("shop is null ??");
                return true;
            }

            const string visibility_key = "visibility.fms_survey_shop.enabled";

            // The default supplied here is true, so filtering stays on unless the local setting is
            // explicitly false.
            var visibility_enabled = _wrapper.Settings().GetOrEnsureExists(visibility_key, () => true, new SettingsStorageParameters { Priority = SettingsPriority.High, Storage = SettingsStorage.Local });
            if ((bool)visibility_enabled == false)
            {
                Log.RemoveLater("match fms_survey_shop: visibility is disabled.");
                diagnostics_details.Add($"fms_survey_shop is disabled");
                return true;
            }

            // A rule whose survey id or server is left empty or zero applies to every survey.
            var matching_rules = _rules.Where(r => _matchesTarget(fms_survey, r)).ToImmutableArray();

            if (matching_rules.Length == 0)
            {
                Log.RemoveLater("match fms_survey_shop: no rules found.");
                diagnostics_details.Add($"there are no rules for fms_survey_id = {fms_survey.id}");
                return false;
            }

            Log.RemoveLater($"match fms_survey_shop rules against: {fms_survey}, rule count: {matching_rules.Length}");

            diagnostics_details.Add($"Rule count: {matching_rules.Length}");

            // Starts hidden, so with only DENY rules, or with no matching ALLOW rule, the result
            // stays false. Example: ALLOW A matches and DENY B matches, giving true after the
            // first loop and false after the second.
            var result = false;

            // The comparison is exact and case-sensitive; rules with any other value are counted
            // above but never evaluated.
            foreach (var allow in matching_rules.Where(r => r.fms_survey_shop_rule == "ALLOW"))
            {
                var m = _matchesSource(shop, allow);
                if (m)
                {
                    result = true;
                    Log.RemoveLater($"match fms_survey_shop rule: {fms_survey} => {m}, result is now {result}");
                    diagnostics_details.Add("[X] Allowed by: [" + allow.GetDescription() + "]");
                }
                else
                {
                    diagnostics_details.Add("[ ] Not allowed by: [" + allow.GetDescription() + "]");
                }
            }

            foreach (var deny in matching_rules.Where(r => r.fms_survey_shop_rule == "DENY"))
            {
                var m = _matchesSource(shop, deny);
                if (m)
                {
                    result = false;
                    Log.RemoveLater($"match fms_survey_shop rule: {fms_survey} => {m}, result is now {result}");
                    diagnostics_details.Add("[X] Denied by: [" + deny.GetDescription() + "]");
                }
                else
                {
                    diagnostics_details.Add("[ ] Not denied by: [" + deny.GetDescription() + "]");
                }
            }

            Log.RemoveLater($"match fms_survey_shop result: {fms_survey} => {result}");

            return result;
        }

        private bool _matchesSource(ShopModel source_shop, FmsSurveyShopModel o)
        {
            // A rule from another server never matches, even when all its other fields are empty;
            // otherwise every listed field must match for the rule to apply.
            if (source_shop.server_id != o.server_id) return false;

            // ReSharper disable once ReplaceWithSingleAssignment.False
            var result = 1 == 1
                && _matches(source_shop.shop_channel, o.fms_survey_shop_channel)
                && _matches(source_shop.shop_detail_channel, o.fms_survey_shop_detail_channel)
                && _matches(source_shop.shop_channel_cluster, o.fms_survey_shop_channel_cluster)
                && _matches(source_shop.shop_account_id.ToString(), o.fms_survey_shop_account_id)
                && _matches(source_shop._shop_has_division, o.fms_survey_shop_division.ToLong())
                && _matches(source_shop.shop_ext_id1, o.fms_survey_shop_ext_id1)
                && _matches(source_shop.shop_paceline_id, o.fms_survey_shop_paceline_id);

            return result;
        }

        private bool _matchesTarget(FmsSurveyModel fms_survey, FmsSurveyShopModel o)
        {
            // ReSharper disable once ReplaceWithSingleAssignment.False
            var result = _matches(fms_survey.id, o.fms_survey_id)
                && _matches((long)fms_survey.server_id, (long)o.server_id);

            return result;
        }

        /// <summary>
        /// A blank rule matches anything. Otherwise both sides are trimmed, a null entry becomes
        /// empty, and they are compared exactly, unless the rule is wrapped in slashes, in which
        /// case the inner text is a regular expression that may match anywhere in the entry.
        /// Example: rule "/^DE/" matches entry "DE-01", and rule " DE-01 " matches entry "DE-01".
        /// </summary>
        private bool _matches(string entry_value, string rule_value)
        {
            // ReSharper disable once ReplaceWithSingleAssignment.False
            var result = true;

            if (!string.IsNullOrWhiteSpace(rule_value))
            {
                entry_value = (entry_value?.NullIfEmpty()?.Trim()) ?? string.Empty;
                rule_value = (rule_value?.NullIfEmpty()?.Trim()) ?? string.Empty;

                if (rule_value.Length >= 2 && rule_value[0] == '/' && rule_value[rule_value.Length - 1] == '/')
                {
                    result &= Regex.IsMatch(entry_value, rule_value.Substring(1, rule_value.Length - 2));
                }
                else
                {
                    result &= entry_value == rule_value;
                }
            }

            return result;
        }

        /// <summary>
        /// A zero rule matches anything; otherwise the rule, turned into a RowIdentifier, must be
        /// one of the entry's identifiers.
        /// </summary>
        private bool _matches(IReadOnlyList<RowIdentifier> entry_value, long rule_value)
        {
            // ReSharper disable once ReplaceWithSingleAssignment.False
            var result = true;

            if (rule_value != 0)
            {
                result &= ((RowIdentifier)rule_value).IsAny(entry_value);
            }

            return result;
        }

        /// <summary>
        /// RowIdentifier.Zero in the rule acts as a wildcard; any other value must equal the entry.
        /// </summary>
        private bool _matches(RowIdentifier entry_value, RowIdentifier rule_value)
        {
            // ReSharper disable once ReplaceWithSingleAssignment.False
            var result = true;

            if (rule_value != RowIdentifier.Zero)
            {
                result &= rule_value == entry_value;
            }

            return result;
        }

        /// <summary>
        /// Zero in the rule acts as a wildcard; any other value must equal the entry.
        /// </summary>
        private bool _matches(long entry_value, long rule_value)
        {
            // ReSharper disable once ReplaceWithSingleAssignment.False
            var result = true;

            if (rule_value != 0)
            {
                result &= rule_value == entry_value;
            }

            return result;
        }

        /// <summary>
        /// The entry is read as a comma-separated list of numbers, and a nonzero rule must be one
        /// of them. Example: entry "3,7,12" with rule 7 gives true, while a null entry with rule 7
        /// gives false.
        /// </summary>
        private bool _matches(string entry_value, long rule_value)
        {
            // ReSharper disable once ReplaceWithSingleAssignment.False
            var result = true;

            if (rule_value != 0)
            {
                var values = entry_value?.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)?.Select(d => d.ToLong())?.ToArray() ?? new long[0];
                result = values.Contains(rule_value);
            }

            return result;
        }

        /// <summary>
        /// Lets a caller reuse this instance while the current user has the same permissions as the
        /// user it was built for.
        /// </summary>
        internal bool MatchSourceUser(IUser current_user)
        {
            return VisibilityRules.UsersHaveSamePermissions(_source_user, current_user);
        }
    }
}
