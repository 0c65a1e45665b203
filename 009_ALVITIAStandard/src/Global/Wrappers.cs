/// <summary>
/// The wrappers of the process.
/// </summary>
public static class Wrappers
{
    /// <summary>
    /// The wrapper created last, for code that has no wrapper at hand.
    /// </summary>
    public static Wrapper LatestInstance { get; internal set; }
}
