namespace ALVITIA.Rendering
{
    /// <summary>
    /// Opens further desktop windows; a host without windows has none (NullSkiaWindow returns null).
    /// </summary>
    public interface IDesktopWindowFactory
    {
        /// <summary>
        /// The window kept under the key: the one opened before, or a new (hidden) one.
        /// </summary>
        ALVITIA.Forms.IDesktopWindow AllocateDesktopWindow(string key);
    }
}
