namespace ALVITIA.Standard
{
    /// <summary>
    /// Rank of a settings value's source, lowest first: an optional or built-in default loses to
    /// server configuration, which loses to a value the user set; UseFirst outranks all.
    /// </summary>
    public enum SettingsPriority
    {
        P1_Optional = 0,
        Low = 1,
        ApplicationDefault = 2,
        Default = 3,
        DEFAULT = Default,
        NORMAL = Default,
        Configuration = 4,
        DatabaseServer = 5,
        LOCAL = 6,
        User = 7,
        High = 8,
        UseFirst = 9,
    }
}
