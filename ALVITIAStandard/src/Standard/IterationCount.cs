namespace ALVITIA.Standard
{
    /// <summary>
    /// How many attempts a run makes.
    /// </summary>
    public enum IterationCount
    {
    }
}
