/*
 * Builds per-user FMS survey visibility rules, caches them, and decides whether the current user
 * may see a survey. FmsSurveyUserService hands out rules through a cache that keeps the last
 * FmsSurveyUserRules and rebuilds it only when the current user no longer matches that instance's
 * source user. MatchesTargetFmsSurveyAsync applies a fixed series of shortcuts that make the
 * survey visible and otherwise delegates to the base class rule evaluation.
 */
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Models;
using ALVITIA.Standard;
using static ALVITIA.Framework.FrameworkSettings;

namespace ALVITIA.Framework
{
    public sealed class FmsSurveyUserService : AbstractService<FmsSurveyUserModel>
    {
        /// <summary>
        /// One cache object obtained through Reference for the wrapper; it holds the last rules
        /// built.
        /// </summary>
        private static readonly Reference<FmsSurveyUserRulesCache> _cache = Reference.Create(w => new FmsSurveyUserRulesCache());

        public FmsSurveyUserRules GetCurrentVisibilityRules()
        {
            return _cache.GetValue(_wrapper).GetCurrentVisibilityRules(_wrapper);
        }
    }

    public sealed class FmsSurveyUserRulesCache
    {
        private FmsSurveyUserRules _previous_rules;

        public FmsSurveyUserRules GetCurrentVisibilityRules(Wrapper wrapper)
        {
            var current_user = wrapper.AuthenticationDetails.CurrentUser;

            // Reuses the previous rules while the current user matches the user they were built
            // for; otherwise it reloads up to 10000 rules and replaces the cached instance.
            if (_previous_rules != null && _previous_rules.MatchesSourceUser(current_user))
            {
                return _previous_rules;
            }
            else
            {
                _previous_rules = new FmsSurveyUserRules(wrapper, current_user);
                return _previous_rules;
            }
        }

    }

    public sealed class FmsSurveyUserRules : VisibilityRulesWithSourceUser<FmsSurveyUserModel>
    {
        public FmsSurveyUserRules(Wrapper wrapper, IUser source_user) : base(wrapper, source_user)
        {
        }

        protected override System.Collections.Generic.IReadOnlyList<FmsSurveyUserModel> _getAllRules()
        {
            return _wrapper.Get<FmsSurveyUserService>().GetAll(10000);
        }

        /// <summary>
        /// A rule applies when its target survey id matches the survey id and its server equals the
        /// survey's server.
        /// </summary>
        private Task<bool> _matchTargetModelAgainstRuleAsync(FmsSurveyModel fms_survey, FmsSurveyUserModel rule)
        {
            return Task.FromResult
            (
                rule.target_fms_survey_id.Match(fms_survey.id) &&
                rule.server_id == fms_survey.server_id
            );
        }

        public int Count => _rules.Length;

        /// <summary>
        /// A null debug object only silences diagnostics here; evaluation still runs. Checks go in
        /// order, each returning true: null survey, setting disabled, root user with
        /// FmsSurveysShowAllIfRoot set, survey owned by one of the user's ids, no rules for the
        /// survey's server.
        /// </summary>
        public async Task<bool> MatchesTargetFmsSurveyAsync(FmsSurveyModel target_model, FmsSurveyDiagnosticsVisibilityDetails debug)
        {
            if (debug == null)
            {
                Log.RemoveLater("match fms_survey_user: diagnostics are disabled.");
            }

            if (target_model == null)
            {
                Log.RemoveLater($"match fms_survey_user: fms_survey is null: {target_model}");
                debug?.Add("fms_survey is null ??");
                return true;
            }

            const string visibility_key = "visibility.fms_survey_user.enabled";

            var visibility_enabled = _wrapper.Settings().GetOrEnsureExists(visibility_key, () => true, new SettingsStorageParameters { Priority = SettingsPriority.High, Storage = SettingsStorage.Local });

            if ((bool)visibility_enabled == false)
            {
                Log.RemoveLater("match fms_survey_user: visibility is disabled.");
                debug?.Add("fms_survey_user is disabled");
                return true;
            }

            var roles = _source_user.Roles;
            if (roles.Contains("root") && (bool)_wrapper.Settings().Get(FmsSurveysShowAllIfRoot))
            {
                Log.RemoveLater("match fms_survey_user: show all for root.");
                debug?.Add($"show all surveys for root: fms_survey_id = {target_model.id}");
                return true;
            }

            var user_id = target_model.user_id;
            var user_ids = _source_user.user_ids;

            if (user_id.IsAny(user_ids.Values))
            {
                Log.RemoveLater("match fms_survey_user: show for user_id inside fms_survey row.");
                debug?.Add($"show for user_id inside fms_survey row: fms_survey_id = {target_model.id}, fms_survey.user_id = {target_model.user_id}");
                return true;
            }

            // Rules only restrict surveys on servers that have rules, so a server without any
            // leaves its surveys visible.
            var server_rules_count = _rules.Count(o => o.server_id == target_model.server_id);

            if (server_rules_count == 0)
            {
                debug?.Add($"match fms_survey_user: no rules found for server: {target_model.GetServer()}");
                return true;
            }

            // The pre-filter accepts every rule; the per-rule test and the base class decide the
            // final result.
            return await _matchTargetModelAsync(target_model, rule => true, _matchTargetModelAgainstRuleAsync, debug?.GetList());
        }
    }
}
