namespace ALVITIA.Standard
{
    /// <summary>
    /// Where a setting is kept. <see cref="Persistent"/> and the file and database storages are
    /// written to the settings file; <see cref="UNKNOWN"/> ones live in memory only.
    /// </summary>
    public enum SettingsStorage
    {
        UNKNOWN,
        Local,
        APP_FILE,
        UserFile,
        Account,
        DATABASE,
        Server_Internal,
        SharedDeviceSetting,
        Persistent,
    }
}
