namespace ALVITIA.Standard
{
    /// <summary>
    /// The id of one model object in memory; several objects can show the same row.
    /// </summary>
    public enum RowObjectIdentifier : long
    {
    }
}
