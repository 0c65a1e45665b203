using System.Collections.Concurrent;
using System.Threading;

namespace ALVITIA.Standard
{
    /// <summary>
    /// Named locks within this process (the app runs as one process). A lock is not reentrant: a
    /// thread that holds it waits like any other.
    /// </summary>
    public sealed class SingleProcessMutexImplementation : IMutexImplementation
    {
        private readonly ConcurrentDictionary<string, SemaphoreSlim> _semaphores = new ConcurrentDictionary<string, SemaphoreSlim>();

        public IDisposable TryAcquire(string name, int timeout_milliseconds)
        {
            var semaphore = _semaphores.GetOrAdd(name, _ => new SemaphoreSlim(1, 1));
            return semaphore.Wait(timeout_milliseconds) ? new Token(semaphore) : null;
        }

        private sealed class Token : IDisposable
        {
            private SemaphoreSlim _semaphore;

            public Token(SemaphoreSlim semaphore)
            {
                _semaphore = semaphore;
            }

            public void Dispose()
            {
                Interlocked.Exchange(ref _semaphore, null)?.Release();
            }
        }
    }
}
