using System.Threading;

namespace ALVITIA.Standard
{
    public sealed class MutexTimeoutParameters
    {
        /// <summary>
        /// How long to wait for the lock; <see cref="Timeout.Infinite"/> waits for ever.
        /// </summary>
        public int TimeoutMilliseconds { get; set; } = Timeout.Infinite;
    }
}
