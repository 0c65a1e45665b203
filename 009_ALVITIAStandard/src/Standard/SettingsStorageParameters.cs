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

    /// <summary>
    /// How strongly a value holds: a value set with a lower priority does not replace one set with
    /// a higher.
    /// </summary>
    public enum SettingsPriority
    {
        Low = -10,
        P1_Optional = -5,
        Default = 0,
        DEFAULT = Default,
        NORMAL = Default,
        LOCAL = Default,
        ApplicationDefault = Default,
        Configuration = 5,
        DatabaseServer = 8,
        User = 10,
        High = 20,
        UseFirst = 30,
    }

    /// <summary>
    /// What a setting is kept apart by: one value per user or per device.
    /// </summary>
    public enum DifferentiatedParameters
    {
        None,
        User,
        Device,
        IS_SYNC,
        Optional_ApplicationUse,
        MachineIdentifierToNotDifferentiate,
    }

    public sealed class SettingsStorageParameters
    {
        public SettingsPriority Priority { get; set; } = SettingsPriority.Default;
        public SettingsStorage Storage { get; set; } = SettingsStorage.Persistent;
        public DifferentiatedParameters[] Differentiated { get; set; } = Array.Empty<DifferentiatedParameters>();
    }
}
