namespace ALVITIA.Standard
{
    /// <summary>
    /// The state a ticket shows in its header, from its status and its actions.
    /// </summary>
    public enum TicketHeaderStatus
    {
        NEW,
        IN_PROGRESS,
        OK,
        NOT_OK,
    }
}
