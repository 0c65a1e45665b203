/*
 * Supplies the current user's operation-group visibility rules through one cache object per
 * wrapper, created lazily. The cache returns the stored rules while they still match the current
 * user and builds new rules once they don't.
 */
using ALVITIA.Standard;

namespace ALVITIA.Framework
{
	public sealed class OperationGroupVisibilityService: AbstractService<ALVITIA.Models.OperationGroupVisibilityModel>
	{
		private static readonly ALVITIA.Standard.Reference<OperationGroupVisibilityRulesCache> _cache = ALVITIA.Standard.Reference.Create(_ => new OperationGroupVisibilityRulesCache());
		
		public OperationGroupVisibilityRules GetCurrentVisibilityRules()
		{
			return _cache.GetValue(_wrapper).GetCurrentVisibilityRules(_wrapper);
		}
	}
	
	public sealed class OperationGroupVisibilityRulesCache
	{
		private OperationGroupVisibilityRules _previous_rules;
		
		public OperationGroupVisibilityRules GetCurrentVisibilityRules(global::Wrapper wrapper)
		{
			var source_user = wrapper.AuthenticationDetails.CurrentUser;
			
			// A user change replaces the stored rules, so rules are rebuilt at most once per
			// switch.
			if (this._previous_rules != null && this._previous_rules.MatchesSourceUser(source_user)) {
				return this._previous_rules;
			}
			
			this._previous_rules = new OperationGroupVisibilityRules(wrapper, source_user);
			return this._previous_rules;
		}
	}
}
