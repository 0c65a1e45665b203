namespace ALVITIA.Retail
{
    /// <summary>
    /// How a time-record tile lays out: Minimal shows icon and title, Detailed adds the subtitle.
    /// The toggle tiles say Running (detailed) and NotRunning (minimal).
    /// </summary>
    public enum TimeRecordButtonLayoutMode
    {
        Minimal,
        Detailed,
        NotRunning = Minimal,
        Running = Detailed,
    }
}
