/*
 * When IsEnabled is set, logs which translation strings are used on which page. Each string is
 * reported at most once per page name. The string is cleaned through ITranslationUsageService, and
 * one JSON record is logged for each role of the current user. With NullTranslationUsageService
 * every cleaned name is empty, so nothing is logged.
 */
using System.Collections.Concurrent;

namespace ALVITIA.Forms
{
	public static class TranslationUsage
	{
		public static bool IsEnabled = false;

		static readonly ConcurrentDictionary<string, int> _already_reported = new ConcurrentDictionary<string, int>();

		static string _current_page_name = "global";

		public static void SetPageName(PageType value)
		{
			// A default page type leaves both the current page name and the set of strings already
			// reported unchanged.
			if (!value.IsDefault)
			{
				_current_page_name = value.Value;
				_already_reported.Clear();
			}
		}

		public static void ReportTranslationString(Wrapper wrapper, string value)
		{
			if (!IsEnabled) return;

			if (_already_reported.ContainsKey(value)) return;
			// The string is marked before cleaning. A string that cleans to empty, or that arrives
			// with no signed-in user, is therefore not tried again until the page changes.
			_already_reported[value] = 1;

			var cleaned_name = wrapper.Get<ITranslationUsageService>().CleanTranslationString(value);
			if (!string.IsNullOrEmpty(cleaned_name))
			{
				var app_name_short = Platform.ApplicationDetails.AppNameShort;
				var roles = wrapper.AuthenticationDetails.CurrentUser?.Roles;
				var company_name = wrapper.AuthenticationDetails.CurrentUser?.user_company_default;
				// No current user means no roles, so nothing is logged.
				if (roles == null) return;
				foreach (var role in roles)
				{
					var usage = new {
						translation_name = cleaned_name,
						page_name = _current_page_name,
						app_name = app_name_short,
						sdlc_user_role_name = role,
						company_name = company_name,
					};
					Log.Recording("Translation Usage: {0}", usage.ToJson());
				}
			}
		}
	}

	public sealed class NullTranslationUsageService : BaseService, ITranslationUsageService
	{
		string ITranslationUsageService.CleanTranslationString(string value) => string.Empty;
	}
}
