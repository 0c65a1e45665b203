using ALVITIA.Standard.Services;

namespace ALVITIA
{
    /// <summary>
    /// Translation of the app's texts. A text marked "#key" (or "EN#text", naming the language it
    /// is written in) goes to the ITranslationService of the latest wrapper; without such a
    /// service the marker is dropped. Other texts stay as they are.
    /// </summary>
    public static class TranslationExtensions
    {
        public static string Translate(this string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text ?? string.Empty;
            }
            var service = Wrappers.LatestInstance?.Services.Get(typeof(ITranslationService), canFail: false) as ITranslationService;
            if (service != null)
            {
                return service.CanTranslate(text) ? service.Translate(text) : text;
            }
            if (text[0] == '#')
            {
                return text.Substring(1);
            }
            return (text.Length >= 3 && text[2] == '#') ? text.Substring(3) : text;
        }
    }
}
