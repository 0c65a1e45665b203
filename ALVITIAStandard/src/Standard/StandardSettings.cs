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

        /// <summary>
        /// The device user's guid and its password (encrypted), kept for the next start.
        /// </summary>
        public static readonly SettingsKey DeviceUserGuid = "auth.device_user_guid";
        public static readonly SettingsKey DevicePassword = "auth.device_user_password";
    }
}
