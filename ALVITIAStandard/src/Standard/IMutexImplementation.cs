namespace ALVITIA.Standard
{
    /// <summary>
    /// How the platform makes named locks.
    /// </summary>
    public interface IMutexImplementation
    {
        /// <summary>
        /// Waits for the named lock; null when the timeout passed first.
        /// </summary>
        IDisposable TryAcquire(string name, int timeout_milliseconds);
    }
}
