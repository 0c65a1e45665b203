namespace ALVITIA.Standard
{
    /// <summary>
    /// A worker thread's number (0, 1, ...) in a parallel run.
    /// </summary>
    public enum ThreadIndex
    {
    }
}
