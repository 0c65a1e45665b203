namespace ALVITIA.Models
{
    /// <summary>
    /// Column of a CE ticket in its list, from the cluster's status lists (TicketCeModel.GetStatusType).
    /// </summary>
    public enum TicketCeStatusType
    {
        UNKNOWN,
        OPEN,
        PROGRESS,
        EVIDENCE,
        DONE,
    }
}
