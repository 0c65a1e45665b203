using System;

namespace ALVITIA.Framework
{
    /// <summary>
    /// Hands every update of a sync logger tree to an action.
    /// </summary>
    public sealed class SyncLoggerTarget : ISyncLoggerTarget
    {
        private readonly Action<SyncLoggerCollection> _on_update;

        public SyncLoggerTarget(Action<SyncLoggerCollection> on_update)
        {
            _on_update = on_update;
        }

        public void SendUpdate(SyncLoggerCollection logger) => _on_update?.Invoke(logger);
    }
}
