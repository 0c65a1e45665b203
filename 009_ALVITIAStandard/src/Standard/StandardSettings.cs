namespace ALVITIA.Standard
{
    /// <summary>
    /// Setting keys of the base library.
    /// </summary>
    public static class StandardSettings
    {
        /// <summary>
        /// The language code the user chose for the app.
        /// </summary>
        public static readonly SettingsKey Language = "app.language";
    }
}
