namespace ALVITIA.Standard
{
    public static class StandardSettingsExtensions
    {
        /// <summary>
        /// The user's language as two capital letters ("DE", "EN").
        /// </summary>
        public static string GetLanguage(global::Wrapper wrapper) => wrapper.GetLanguage();
    }
}
