namespace ALVITIA.Models
{
    /// <summary>
    /// What a point of a day's time line is: the start or stop of a time record or of a break.
    /// </summary>
    public enum TimeVirtualRecordType
    {
        RECORD_START,
        RECORD_STOP,
        BREAK_START,
        BREAK_STOP,
    }
}
