namespace ALVITIA.PlatformAndroid
{
    /// <summary>
    /// Broadcast actions the badgers share.
    /// </summary>
    public static class IntentConstants
    {
        /// <summary>
        /// The badge-count action launchers without a protocol of their own listen for.
        /// </summary>
        public const string DEFAULT_INTENT_ACTION = "android.intent.action.BADGE_COUNT_UPDATE";
    }
}
