namespace ALVITIA.Standard
{
    /// <summary>
    /// The id of a row in its table (on its server); 0 means none.
    /// </summary>
    public enum RowIdentifier : long
    {
        Zero = 0,
        DefaultValue = 0,
    }
}
