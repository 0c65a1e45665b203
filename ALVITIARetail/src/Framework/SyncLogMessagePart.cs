using System.Collections.Immutable;

namespace ALVITIA.Framework
{
    /// <summary>
    /// The message and progress of one sync logger with those of its children.
    /// </summary>
    public sealed class SyncLogMessagePart
    {
        public string Message { get; }
        public double Progress { get; }
        public ImmutableArray<SyncLogMessagePart> Children { get; }

        public SyncLogMessagePart(string message, double progress, ImmutableArray<SyncLogMessagePart> children)
        {
            Message = message ?? string.Empty;
            Progress = progress;
            Children = children;
        }
    }
}
