namespace ALVITIA.Standard
{
    /// <summary>The ids under which objects are kept in TrackingService (RegisterObject/FindObjectById).</summary>
    public static class TrackingIdentifier
    {
        /// <summary>The wake lock a background service holds while its work runs.</summary>
        public const string ServiceBackgroundWakelockId = "service_background_wakelock";
    }
}
