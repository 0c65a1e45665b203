namespace ALVITIA.Standard
{
    /// <summary>
    /// A named lock shared by all code (and, with a suitable <see cref="MutexHelper.Implementation"/>,
    /// by all processes) that uses the name. Held until the token is disposed.
    /// </summary>
    public interface IMutex
    {
        string Name { get; }

        /// <summary>
        /// Waits for the lock (at most the timeout, else <see cref="TimeoutException"/>).
        /// </summary>
        IDisposable Acquire(global::Wrapper wrapper, MutexTimeoutParameters parameters = null);
    }
}
