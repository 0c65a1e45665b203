namespace ALVITIA.Retail
{
    /// <summary>
    /// Group header of the visit list (VisitModel.GetHeaderStatus).
    /// </summary>
    public enum VisitHeaderStatus
    {
        OPEN,
        PROGRESS,
        OK,
        NOT_OK,
    }
}
