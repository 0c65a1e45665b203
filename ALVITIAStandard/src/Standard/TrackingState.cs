namespace ALVITIA.Standard
{
    /// <summary>
    /// The kind of a usage event recorded with <see cref="TrackingService.Track"/>.
    /// </summary>
    public enum TrackingState
    {
        Unspecified,
        Normal,
        Info,
        View,
        ASYNC,
        Imported,
        EXCEPTION,
    }
}
