namespace ALVITIA.Framework
{
    public partial class ManagedTranslationService
    {
        /// <summary>
        /// The translation of text into language_to from that language's .po file, or null when
        /// there is none. Text already in the target language (same source prefix) stays as it is.
        /// </summary>
        private static string DetermineTranslation(Wrapper wrapper, string language_from, string language_to, string text)
        {
            if (string.IsNullOrEmpty(language_to))
            {
                return null;
            }
            if (!string.IsNullOrEmpty(language_from) && language_from == language_to)
            {
                return text;
            }
            return LookupTranslation(wrapper, language_to, text);
        }
    }
}
