namespace ALVITIA.Framework
{
    /// <summary>
    /// When a time-tracking user's location may be tracked; stored in the settings as its number.
    /// Callers name the modes in both upper and title case.
    /// </summary>
    public enum TimeUserGeotrackingMode
    {
        NEVER = 0,
        SINGLE = 1,
        WORKING = 2,
        WORKTIME = 3,
        ALWAYS = 4,
        Never = NEVER,
        Single = SINGLE,
        Working = WORKING,
        Worktime = WORKTIME,
        Always = ALWAYS,
    }
}
