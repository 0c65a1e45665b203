namespace ALVITIA.Standard
{
    /// <summary>
    /// Names one kind of work a window shows progress for (page navigation, refresh, search, ...);
    /// callers pick a fixed random number.
    /// </summary>
    public enum WindowProgressToken : long
    {
    }

    /// <summary>
    /// The sequence number a started progress token gets; the latest start is the highest.
    /// </summary>
    public enum WindowProgressTokenValue : long
    {
    }
}
