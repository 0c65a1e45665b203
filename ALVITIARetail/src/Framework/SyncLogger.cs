using System.Collections.Immutable;
using ALVITIA.Forms;

namespace ALVITIA.Framework
{
    /// <summary>
    /// A leaf of the sync progress tree: one message and a progress between 0 and 1.
    /// </summary>
    public sealed class SyncLogger : ISyncLogger
    {
        private readonly SyncLoggerCollection _parent;
        private double _progress;
        private string _message;

        internal SyncLogger(SyncLoggerCollection parent, double factor)
        {
            _parent = parent;
            Factor = factor;
        }

        public double Factor { get; set; }

        public bool HasFactor => Factor > 0;

        public SyncLoggerCollection GetParent() => _parent;

        public IWindowContext GetWindowContext() => _parent.GetWindowContext();

        public void PushMessage(string message)
        {
            _message = message;
            SendUpdate();
        }

        /// <summary>
        /// Progress is done / total, kept between 0 and 1; a total of zero or less gives 0.
        /// </summary>
        public void PushProgress(double done, double total)
        {
            _progress = total <= 0 ? 0.0 : System.Math.Clamp(done / total, 0.0, 1.0);
            SendUpdate();
        }

        public void PushProgressIfHigher(double done, double total)
        {
            if (total > 0 && done / total > _progress)
            {
                PushProgress(done, total);
            }
        }

        public double GetProgress() => _progress;

        public (double, double) GetProgressDetailed() => (_progress, 1.0);

        public string GetMessage() => _message ?? string.Empty;

        public SyncLogMessagePart GetMessageParts() => new SyncLogMessagePart(_message, _progress, ImmutableArray<SyncLogMessagePart>.Empty);

        public void Reset()
        {
            _progress = 0.0;
            _message = null;
        }

        public void Finish()
        {
            _progress = 1.0;
            SendUpdate();
        }

        public void SendUpdate() => _parent.SendUpdate();
    }
}
