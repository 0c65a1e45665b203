namespace ALVITIA.Standard
{
    /// <summary>
    /// The key of a row that is the same for every object showing it (see ITableValueService).
    /// </summary>
    public enum RowUniqueIdentifier : long
    {
    }
}
