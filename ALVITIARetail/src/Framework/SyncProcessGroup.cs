using System;
using System.Collections.Immutable;
using System.Threading;
using System.Threading.Tasks;
using ALVITIA.Standard;

namespace ALVITIA.Framework
{
    /// <summary>
    /// Runs its processes one after the other; only one group runs at a time in the app. A failed
    /// process is reported to the failure handler and the next process still runs.
    /// </summary>
    public sealed class SyncProcessGroup
    {
        private static readonly SemaphoreSlim _running = new SemaphoreSlim(1, 1);

        private readonly Wrapper _wrapper;
        private Action<string> _handle_failure;

        public string Name { get; }

        public ImmutableArray<SyncProcess> Processes { get; }

        public SyncProcessCancellation Cancellation { get; } = new SyncProcessCancellation();

        public SyncProcessGroup(Wrapper wrapper, string name, ImmutableArray<SyncProcess> processes)
        {
            _wrapper = wrapper;
            Name = name;
            Processes = processes;
        }

        public static SyncProcessGroup GetEmpty(Wrapper wrapper)
        {
            return new SyncProcessGroup(wrapper, "Empty", ImmutableArray<SyncProcess>.Empty);
        }

        public void SetHandleFailure(Action<string> handle_failure)
        {
            _handle_failure = handle_failure;
        }

        /// <summary>
        /// With wait_if_running, a group started while another runs waits for it; otherwise it
        /// returns at once without running. Returns whether the group ran.
        /// </summary>
        public async Task<bool> RunAsync(bool wait_if_running = true)
        {
            var diag = new SyncProcessGroupDiagnostics { Title = Name, UniqueId = Guid.NewGuid().ToString() };

            if (!await _running.WaitAsync(0))
            {
                if (!wait_if_running)
                {
                    Log.Information($"Sync '{Name}' not started: another sync is running.");
                    return false;
                }

                diag.AddChild(out SyncProcessGroupWaitStartDiagnostics diag_wait);
                using (diag_wait.TrackNetTime())
                {
                    await _running.WaitAsync();
                }
            }

            try
            {
                using (diag.TrackNetTime())
                {
                    foreach (var process in Processes)
                    {
                        if (Cancellation.IsCancelled())
                        {
                            break;
                        }

                        var result = await process.RunAsync(Cancellation, diag);
                        if (result.IsFailure)
                        {
                            Log.Warning($"Sync '{Name}': process '{process.Name}' failed: {result.FailureMessage}");
                            _handle_failure?.Invoke(result.FailureMessage);
                        }
                    }
                }
                diag.IsFinished = true;
                Log.Debug($"Sync diagnostics: {diag.Serialize(false)}");
                return true;
            }
            finally
            {
                _running.Release();
            }
        }
    }
}
