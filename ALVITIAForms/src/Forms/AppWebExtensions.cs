/*
 * Turns the app/web restriction setting into two flags and uses them to decide whether an item
 * marked for app, web or both is shown. _getEffectiveRestrictions maps the setting, and in the
 * root-dependent mode the current user's roles, to a FormsAppWebEffectiveRestrictions.
 * GetEffectiveRestrictions and Filter both read those flags through _effective_restrictions.
 */
namespace ALVITIA.Forms
{
	public static class FormsAppWebRestrictionExtensions
	{
		private static readonly Standard.Reference<FormsAppWebEffectiveRestrictions> _effective_restrictions = Standard.Reference.Create(_getEffectiveRestrictions);

		internal static FormsAppWebEffectiveRestrictions GetEffectiveRestrictions(Wrapper wrapper) => _effective_restrictions.GetValue(wrapper);

		private static FormsAppWebEffectiveRestrictions _getEffectiveRestrictions(Wrapper wrapper)
		{
			// The stored setting is cast to int and then to the enum, so an integer with no
			// matching case falls to the default branch below.
			var restriction = (FormsAppWebRestriction)(int)wrapper.Settings().Get(FormsSettings.AppWebRestrictionHandling);
			bool use_in_app, use_in_web;
			switch (restriction)
			{
				case FormsAppWebRestriction.USE_IN_APP:
					use_in_app = true;
					use_in_web = false;
					break;

				case FormsAppWebRestriction.USE_IN_WEB:
					use_in_app = false;
					use_in_web = true;
					break;

				case FormsAppWebRestriction.USE_IN_APP_OR_IN_WEB:
					use_in_app = true;
					use_in_web = true;
					break;

				case FormsAppWebRestriction.USE_NOTHING:
					use_in_app = use_in_web = false;
					break;

				case FormsAppWebRestriction.USE_NOTHING_IF_ROOT_ELSE_IN_APP:
				// Unknown values share this branch. A root user gets neither flag, which makes
				// Filter show every item, and any other user gets app only.
				default:
					if (wrapper.AuthenticationDetails.CurrentUser.HasRole("root"))
					{
						use_in_app = false;
						use_in_web = false;
					}
					else
					{
						use_in_app = true;
						use_in_web = false;
					}
					break;
			}

			return new FormsAppWebEffectiveRestrictions { use_in_app = use_in_app, use_in_web = use_in_web };
		}

		public static bool Filter(this Wrapper wrapper, bool in_app, bool in_web)
		{
			var effective_restrictions = _effective_restrictions.GetValue(wrapper);
			var use_in_app = effective_restrictions.use_in_app;
			var use_in_web = effective_restrictions.use_in_web;

			bool should_be_visible;
			// When both flags are set, an item needs both marks, so in_app true with in_web false
			// is hidden. With neither flag set, every item passes.
			if (use_in_app && use_in_web)
			{
				should_be_visible = in_app && in_web;
			}
			else if (use_in_app && !use_in_web)
			{
				should_be_visible = in_app;
			}
			else if (!use_in_app && use_in_web)
			{
				should_be_visible = in_web;
			}
			else
			{
				should_be_visible = true;
			}
			return should_be_visible;
		}
	}

	public sealed class FormsAppWebEffectiveRestrictions
	{
		public bool use_in_app;
		public bool use_in_web;
	}
}
