namespace ALVITIA.Rendering
{
    /// <summary>
    /// Opens further desktop windows; a host without windows has none (NullSkiaWindow returns null).
    /// </summary>
    public interface IDesktopWindowFactory
    {
    }
}
