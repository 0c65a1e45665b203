namespace ALVITIA.Retail
{
    /// <summary>
    /// Group header of the operation list: operations done, not done, or none.
    /// </summary>
    public enum OperationHeaderStatus
    {
        EMPTY,
        NOT_DONE,
        DONE,
    }
}
