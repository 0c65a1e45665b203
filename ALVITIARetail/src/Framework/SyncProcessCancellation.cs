namespace ALVITIA.Framework
{
    /// <summary>
    /// Shared by the steps of a sync run; once cancelled, long-running steps stop at their next
    /// check.
    /// </summary>
    public sealed class SyncProcessCancellation
    {
        private volatile bool _cancelled;

        public void Cancel() => _cancelled = true;

        public bool IsCancelled() => _cancelled;
    }
}
