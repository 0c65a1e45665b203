namespace ALVITIA.Models
{
    /// <summary>
    /// The progress of a request issue as its list header shows it, worked out from its actions
    /// (<see cref="RequestIssueModel.GetHeaderStatus"/>).
    /// </summary>
    public enum RequestHeaderStatus
    {
        NEW,
        IN_PROGRESS,
        OK,
        NOT_OK,
    }
}
