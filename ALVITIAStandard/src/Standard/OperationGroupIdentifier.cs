namespace ALVITIA.Standard
{
    /// <summary>
    /// The id of an operation group row.
    /// </summary>
    public enum OperationGroupIdentifier : long
    {
        Null = 0,
    }
}
