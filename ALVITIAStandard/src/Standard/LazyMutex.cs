namespace ALVITIA.Standard
{
    /// <summary>
    /// A named lock made by <see cref="MutexHelper.Implementation"/> when first acquired, so that it
    /// may be declared in a static field before the platform set the implementation.
    /// </summary>
    public sealed class LazyMutex : IMutex
    {
        /// <param name="initAssert">Warn when created before the platform set the implementation.</param>
        public LazyMutex(string name, bool initAssert = true)
        {
            Name = name;
            if (initAssert && !MutexHelper.IsImplementationSet)
                Log.Warning($"Mutex '{name}' created before MutexHelper.Implementation was set");
        }

        public string Name { get; }

        public IDisposable Acquire(global::Wrapper wrapper, MutexTimeoutParameters parameters = null)
        {
            var timeout = parameters?.TimeoutMilliseconds ?? System.Threading.Timeout.Infinite;
            return MutexHelper.Implementation.TryAcquire(Name, timeout)
                ?? throw new TimeoutException($"Mutex '{Name}' not acquired within {timeout} ms");
        }
    }
}
