namespace ALVITIA.Standard
{
    /// <summary>
    /// Anything that stands for a window of the app (a page context, the shell's context) and
    /// knows the Wrapper it runs in.
    /// </summary>
    public interface IBaseWindowHandle
    {
        Wrapper Wrapper { get; }
    }
}
