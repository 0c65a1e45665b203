using System.Globalization;

namespace ALVITIA.Standard
{
    public static class WrapperLanguageExtensions
    {
        /// <summary>
        /// The user's language as two capital letters ("DE", "EN"); unset, the device's language.
        /// </summary>
        public static string GetLanguage(this global::Wrapper wrapper)
        {
            var language = (string)wrapper.Settings().Get(StandardSettings.Language);
            return string.IsNullOrEmpty(language)
                ? CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToUpperInvariant()
                : language.ToUpperInvariant();
        }

        /// <summary>
        /// Sets the user's language; an empty one goes back to the device's language.
        /// </summary>
        public static void SetLanguage(this global::Wrapper wrapper, string language)
        {
            wrapper.Settings().Set(StandardSettings.Language, (language ?? string.Empty).ToUpperInvariant());
        }
    }
}
