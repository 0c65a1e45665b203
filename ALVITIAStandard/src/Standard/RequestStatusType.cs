namespace ALVITIA.Standard
{
    /// <summary>
    /// The kind of a request status (request_status_type), which decides its colour and whether the
    /// request counts as done.
    /// </summary>
    public enum RequestStatusType
    {
        OPEN,
        PROGRESS,
        REOPENED,
        RESOLVED,
        CLOSED,
        DECLINED,
    }
}
