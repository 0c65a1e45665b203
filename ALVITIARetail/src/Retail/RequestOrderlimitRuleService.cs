/*
 * Returns order limit rules for the current user, taken from a cache held through a static
 * reference and resolved with the service's wrapper.
 */
using ALVITIA.Standard;
using ALVITIA.Framework;
using ALVITIA.Models;

namespace ALVITIA.Retail {
	public sealed class RequestOrderlimitRuleService : AbstractService<RequestOrderlimitRuleModel> {

		static readonly Reference<RequestOrderlimitRuleRulesCache> _cache = Reference.Create(w => new RequestOrderlimitRuleRulesCache());

		public RequestOrderlimitRuleRules GetCurrentRules() => _cache.GetValue(_wrapper).GetCurrentRules(_wrapper);

	}
	public sealed class RequestOrderlimitRuleRulesCache {

		RequestOrderlimitRuleRules _previous_rules;

		public RequestOrderlimitRuleRules GetCurrentRules(Wrapper wrapper) {
			var user = wrapper.AuthenticationDetails.CurrentUser;
			// Only the last built rules are kept; a different user causes a rebuild that replaces
			// them.
			if (_previous_rules != null && _previous_rules.MatchesSourceUser(user)) {
				return _previous_rules;
			} else {
				_previous_rules = new RequestOrderlimitRuleRules(wrapper, user);
				return _previous_rules;
			}
		}
	}
}
