using System;
using System.Threading;

namespace ALVITIA.Standard
{
    /// <summary>
    /// Runs one action now and its undo when disposed (once), for <c>using</c> blocks that change
    /// something for a while.
    /// </summary>
    public sealed class ScopedExecution : IDisposable
    {
        private Action _end;

        public ScopedExecution(Action begin, Action end)
        {
            _end = end;
            begin?.Invoke();
        }

        public void Dispose()
        {
            Interlocked.Exchange(ref _end, null)?.Invoke();
        }
    }
}
