namespace ALVITIA.Standard
{
    /// <summary>
    /// The number of a registered table; below 1000 (ITableValueService packs it with the row key).
    /// </summary>
    public enum TableIndex : int
    {
    }
}
