namespace ALVITIA.Standard
{
    /// <summary>
    /// The kind of a ticket status (ticket_status_type), which decides its colour and whether the
    /// ticket counts as done.
    /// </summary>
    public enum TicketStatusType
    {
        OPEN,
        PROGRESS,
        REOPENED,
        RESOLVED,
        CLOSED,
        DECLINED,
    }
}
