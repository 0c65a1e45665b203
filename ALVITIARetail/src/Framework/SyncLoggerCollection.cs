using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using ALVITIA.Forms;

namespace ALVITIA.Framework
{
    /// <summary>
    /// A node of the sync progress tree: its progress is the factor-weighted mean of its children,
    /// and every change is reported to the target of the root collection.
    /// </summary>
    public sealed class SyncLoggerCollection : ISyncLogger
    {
        private readonly IWindowContext _window_context;
        private readonly ISyncLoggerTarget _target;
        private readonly SyncLoggerCollection _parent;
        private readonly string _message;
        private readonly object _lock = new object();
        private ImmutableArray<ISyncLogger> _children = ImmutableArray<ISyncLogger>.Empty;
        private bool _finished;

        public SyncLoggerCollection(IWindowContext window_context, ISyncLoggerTarget target)
            : this(window_context, target, null, 1.0, null)
        {
        }

        private SyncLoggerCollection(IWindowContext window_context, ISyncLoggerTarget target, SyncLoggerCollection parent, double factor, string message)
        {
            _window_context = window_context;
            _target = target;
            _parent = parent;
            _message = message;
            Factor = factor;
        }

        /// <summary>
        /// Weight of this node within its parent; zero leaves it out of the parent's progress.
        /// </summary>
        public double Factor { get; set; }

        public bool HasFactor => Factor > 0;

        public IWindowContext GetWindowContext() => _window_context;

        public SyncLoggerCollection GetParent() => _parent;

        public string GetOwnMessage() => _message;

        public SyncLoggerCollection CreateChildCollection(double factor, string message = "")
        {
            var child = new SyncLoggerCollection(_window_context, _target, this, factor, message);
            lock (_lock)
            {
                _children = _children.Add(child);
            }
            return child;
        }

        public SyncLogger CreateChild(double factor)
        {
            var child = new SyncLogger(this, factor);
            lock (_lock)
            {
                _children = _children.Add(child);
            }
            return child;
        }

        public (double, double) GetProgressDetailed()
        {
            if (_finished)
            {
                return (1.0, 1.0);
            }

            double done = 0.0, total = 0.0;
            foreach (var child in _children.Where(c => c.HasFactor))
            {
                done += child.Factor * child.GetProgress();
                total += child.Factor;
            }
            return (done, total);
        }

        public double GetProgress()
        {
            var (done, total) = GetProgressDetailed();
            return total <= 0 ? 0.0 : System.Math.Clamp(done / total, 0.0, 1.0);
        }

        /// <summary>
        /// The own message followed by the message of the first child still at work.
        /// </summary>
        public string GetMessage()
        {
            var running = _children.FirstOrDefault(c => c.GetProgress() < 1.0 && !string.IsNullOrEmpty(c.GetMessage()));
            var inner = running?.GetMessage();
            if (string.IsNullOrEmpty(_message))
            {
                return inner ?? string.Empty;
            }
            return string.IsNullOrEmpty(inner) ? _message : _message + ": " + inner;
        }

        public SyncLogMessagePart GetMessageParts()
        {
            return new SyncLogMessagePart(_message, GetProgress(), _children.Select(c => c.GetMessageParts()).ToImmutableArray());
        }

        public void Reset()
        {
            _finished = false;
            foreach (var child in _children)
            {
                child.Reset();
            }
            SendUpdate();
        }

        public void Finish()
        {
            _finished = true;
            SendUpdate();
        }

        public void SendUpdate()
        {
            var root = this;
            while (root._parent != null)
            {
                root = root._parent;
            }
            root._target?.SendUpdate(root);
        }
    }
}
