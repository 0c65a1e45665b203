namespace ALVITIA.Standard
{
    /// <summary>
    /// How many worker threads a run uses.
    /// </summary>
    public enum ThreadCount
    {
    }
}
