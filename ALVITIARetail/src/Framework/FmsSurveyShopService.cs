/*
 * Gives visibility rules for the current user, rebuilding them only when the user changes. A
 * single cache is reached through a static Reference. It keeps the last rules while
 * MatchSourceUser accepts the current user.
 */
namespace ALVITIA.Framework
{
	using ALVITIA.Models;
	using ALVITIA.Standard;


	public sealed class FmsSurveyShopService : AbstractService<FmsSurveyShopModel>
	{


		public FmsSurveyShopRules GetCurrentVisibilityRules()
		{
			return _cache.GetValue(_wrapper).GetCurrentVisibilityRules(_wrapper);
		}

		private static readonly Reference<FmsSurveyShopRulesCache> _cache =
			Reference.Create<FmsSurveyShopRulesCache>(_ => new FmsSurveyShopRulesCache());

	}



	public sealed class FmsSurveyShopRulesCache
	{

		private FmsSurveyShopRules _previous_rules;

		public FmsSurveyShopRules GetCurrentVisibilityRules(Wrapper wrapper)
		{
			var user = wrapper.AuthenticationDetails.CurrentUser;
			// Only one rules object is kept, so each switch of user builds new rules.
			if (_previous_rules != null && _previous_rules.MatchSourceUser(user))
				return _previous_rules;
			_previous_rules = new FmsSurveyShopRules(wrapper, user);
			return _previous_rules;
		}
	}
}
