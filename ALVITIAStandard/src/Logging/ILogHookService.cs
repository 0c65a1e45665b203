namespace ALVITIA.Logging
{
    /// <summary>
    /// How the app wants its log on the console (a platform or app may turn it off or shorten it).
    /// </summary>
    public interface ILogHookService : ALVITIA.Standard.IService
    {
        bool IsConsoleOutputEnabled();

        /// <summary>
        /// Whether console lines leave out time and level.
        /// </summary>
        bool IsConsoleOutputCompact();
    }
}
