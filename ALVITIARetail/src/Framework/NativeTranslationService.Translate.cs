namespace ALVITIA.Framework
{
    public partial class NativeTranslationService
    {
        /// <summary>
        /// The native library looks the marked text ("#text" or "EN#text") up in the .po files
        /// loaded for the current language; it gives the text itself when there is no translation.
        /// </summary>
        private static string TranslateNative(Wrapper wrapper, string text)
        {
            return libsyvonex.Instance.dk_localization_get_text(StandardSettingsExtensions.GetLanguage(wrapper), text);
        }
    }
}
