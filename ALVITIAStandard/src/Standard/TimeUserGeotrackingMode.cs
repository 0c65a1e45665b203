namespace ALVITIA.Standard
{
    /// <summary>
    /// When a time user's location is tracked (time_user_geotracking_mode); the settings keep it as
    /// its number.
    /// </summary>
    public enum TimeUserGeotrackingMode : long
    {
        NEVER = 0,
        Never = NEVER,
        ALWAYS = 1,
        Always = ALWAYS,
        /// <summary>While a time record is running.</summary>
        WORKING = 2,
        Working = WORKING,
        /// <summary>Within the user's predefined work time.</summary>
        WORKTIME = 3,
        Worktime = WORKTIME,
        /// <summary>Once, at each time record event.</summary>
        SINGLE = 4,
        Single = SINGLE,
    }
}
