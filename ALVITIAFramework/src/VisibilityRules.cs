/*
 * Decides whether a target is visible by walking rules that were chosen once for a source model.
 * The constructor asks the derived class for the rules that match the source and keeps them. Each
 * call to the sync or async matcher narrows them with a permission predicate. It then groups them
 * by ascending importance and, within a group, by order, and lets a caller-supplied function say
 * whether each rule matches the target. The non-generic base compares two users'
 * permission-relevant fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.MoreLinq;
using ALVITIA.Standard;

namespace ALVITIA.Framework {
    public abstract class VisibilityRules<TVisibilityModel, TSourceModel> : VisibilityRules
        where TVisibilityModel : class, IVisibilityModel {

        protected readonly Wrapper _wrapper;
        protected readonly TSourceModel _source_model;
        /// <summary>
        /// Rules matching the source model, fixed once in the constructor and shared by every later
        /// match call.
        /// </summary>
        protected readonly ImmutableArray<TVisibilityModel> _rules;

        protected abstract ImmutableArray<TVisibilityModel> _getRulesThatMatchSource(TSourceModel source_model);

        public VisibilityRules(Wrapper wrapper, TSourceModel source_model) {
            _wrapper = wrapper;
            _source_model = source_model;
            _rules = _getRulesThatMatchSource(source_model);
        }

        // Function with predicate.
        public async Task<bool> _matchTargetModelAsync<TTargetModel>(
            TTargetModel target_model, Predicate<TVisibilityModel> predicate_permissions,
            Func<TTargetModel, TVisibilityModel, Task<bool>> func_match_target_model_async, List<string> debug) {

            // A null target counts as visible without consulting any rule.
            if (target_model == null) return true;

            // Where is lazy, so the predicate runs again for the count in the debug message (only
            // when debug is given) and for each importance pass.
            var rules = _rules.Where(r => predicate_permissions(r));

            // Distinct importances, lowest first; later groups run after earlier ones, so their
            // matches overwrite the result.
            var importances = rules
                .Select(r => r.importance)
                .DistinctBy(i => i)
                .OrderBy(i => i)
                .ToImmutableArray();

            debug?.Add(
                $"Match: target model: {target_model + ""}, rule count: {_rules.Length}"
                + $", preselected rule count: {rules.Count()}"
                + $", importances: {importances.Join(",")}");

            // Starts denied, so with no selected rules or no matching rule the result is false.
            var allow = false;
            // Example: at importance 1 an ALLOW (order 1) and a DENY (order 2), at importance 2 an
            // ALLOW; if all match, importance 1 gives true then false and stops, and importance 2
            // gives true, so the result is true.
            foreach (var importance in importances) {
                var importance_rules = rules
                    .Where(r => importance == r.importance)
                    .OrderBy(r => r.order);
                foreach (var rule in importance_rules) {

                    var match = await func_match_target_model_async(target_model, rule);

                    // A matching rule whose text is neither ALLOW nor DENY leaves the result
                    // unchanged.
                    if (match) {
                        if (rule.rule == "ALLOW") {
                            allow = true;
                            debug?.Add($"Matches ALLOW rule: {rule.GetParameterAsString()} => result is {allow}");
                        }
                        if (rule.rule == "DENY") {
                            allow = false;
                            debug?.Add($"Matches DENY rule: {rule.GetParameterAsString()} => result is {allow}");
                            // Ends only the current importance group; a higher group can still set
                            // allow back to true.
                            break;
                        }
                    } else {
                        if (rule.rule == "ALLOW") debug?.Add("Does not match ALLOW rule: " + rule.GetParameterAsString());
                        if (rule.rule == "DENY")  debug?.Add("Does not match DENY rule: " + rule.GetParameterAsString());
                    }
                }
            }

            debug?.Add($"Match finished: result is {allow}\n");

            return allow;
        }

        // Function with predicate.
        public bool _matchTargetModel<TTargetModel>(
            TTargetModel target_model, Predicate<TVisibilityModel> predicate_permissions,
            Func<TTargetModel, TVisibilityModel, bool> func_match_target_model, List<string> debug) {

            // Same rule walk as the async matcher but with a synchronous match function, so a
            // change to either walk belongs in both; a null target again counts as visible.
            if (target_model == null) return true;

            var rules = _rules.Where(r => predicate_permissions(r));

            var importances = rules
                .Select(r => r.importance)
                .DistinctBy(i => i)
                .OrderBy(i => i)
                .ToImmutableArray();
            debug?.Add(
                $"Match: target model: {target_model + ""}, rule count: {_rules.Length}"
                + $", preselected rule count: {rules.Count()}"
                + $", importances: {importances.Join(",")}");

            var allow = false;
            foreach (var importance in importances) {
                var importance_rules = rules
                    .Where(r => importance == r.importance)
                    .OrderBy(r => r.order);
                foreach (var rule in importance_rules) {
                    // Called for each rule of a group in order until a matching DENY, so its cost
                    // grows with the number of selected rules.
                    var match = func_match_target_model(target_model, rule);

                    if (match) {
                        if (rule.rule == "ALLOW") {
                            allow = true;
                            debug?.Add($"Matches ALLOW rule: {rule.GetParameterAsString()} => result is {allow}");
                        }
                        if (rule.rule == "DENY") {
                            allow = false;
                            debug?.Add($"Matches DENY rule: {rule.GetParameterAsString()} => result is {allow}");
                            break;
                        }
                    } else {
                        if (rule.rule == "ALLOW") debug?.Add("Does not match ALLOW rule: " + rule.GetParameterAsString());
                        if (rule.rule == "DENY")  debug?.Add("Does not match DENY rule: " + rule.GetParameterAsString());
                    }
                }
            }

            debug?.Add($"Match finished: result is {allow}\n");

            return allow;
        }
    }

    public abstract class VisibilityRules {

        /// <summary>
        /// Each side is turned into comma-joined strings; ids from all of a user's server-specific
        /// users are pooled before sorting, so ids split differently across those users still
        /// compare equal.
        /// </summary>
        public static bool UsersHaveSamePermissions(IUser user1, IUser user2) {
            // Two missing users count as equal, and one missing user never equals a present one.
            if (user1 == null && user2 == null) return true;
            else if (user1 != null && user2 == null) return false;
            else if (user1 == null && user2 != null) return false;
            else {
                // Roles, companies and names are compared in their stored order, while division,
                // cluster and sub ids are sorted first, so id order across server-specific users
                // does not matter but role order does.
                return user1.Roles.Join(",") == user2.Roles.Join(",")
                    && user1.Companies.Join(",") == user2.Companies.Join(",")
                    && user1.user_names.Join(",") == user2.user_names.Join(",")
                    && user1.ServerSpecificUsers.SelectMany(u => u.user_division_ids).OrderBy(i => i).ToImmutableArray().Join(",")
                        == user2.ServerSpecificUsers.SelectMany(u => u.user_division_ids).OrderBy(i => i).ToImmutableArray().Join(",")
                    && user1.ServerSpecificUsers.SelectMany(u => u.user_division_cluster_ids).OrderBy(i => i).ToImmutableArray().Join(",")
                        == user2.ServerSpecificUsers.SelectMany(u => u.user_division_cluster_ids).OrderBy(i => i).ToImmutableArray().Join(",")
                    && user1.ServerSpecificUsers.SelectMany(u => u.user_division_sub_ids).OrderBy(i => i).ToImmutableArray().Join(",")
                        == user2.ServerSpecificUsers.SelectMany(u => u.user_division_sub_ids).OrderBy(i => i).ToImmutableArray().Join(",");
            }
        }
    }
}
