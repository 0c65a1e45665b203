using System.Collections.Immutable;

namespace ALVITIA.Models
{
    /// <summary>
    /// A process type with its statuses and transitions.
    /// </summary>
    public interface IMasterdataProcessTypeProcess
    {
        string title { get; set; }
        ImmutableArray<IMasterdataProcessStatus> statuses { get; }
        ImmutableArray<IMasterdataProcessTransition> transitions { get; }
    }
}
