/*
 * Wraps a ticket issue type model as an IMasterdataProcessTypeProcess, reading its title once in
 * the constructor. Both the status list and the transition list are readonly and initialised
 * empty, so every view of them returns no entries.
 */
using ALVITIA.Retail.Tourplanner.Algorithm;
using Newtonsoft.Json;
using System.Collections.Immutable;
using System.Linq;

namespace ALVITIA.Models
{
    /// <summary>
    /// Opt-in serialization means Newtonsoft.Json considers only members marked with a JSON
    /// attribute, and none here are marked.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public sealed class MasterdataTicketListTypeIssue : MasterdataObject, IMasterdataProcessTypeProcess
    {
        private readonly TicketListTypeIssueModel _type_issue;
        private readonly string _ticket_type_issue_title;
        private readonly ImmutableArray<MasterdataTicketStatus> _statuses;
        private readonly ImmutableArray<MasterdataTicketTransition> _transitions;

        public MasterdataTicketListTypeIssue(TicketListTypeIssueModel type_issue)
        {
            _type_issue = type_issue;
            _ticket_type_issue_title = type_issue.ticket_type_issue_title;
            _statuses = ImmutableArray<MasterdataTicketStatus>.Empty;
            _transitions = ImmutableArray<MasterdataTicketTransition>.Empty;
        }

        /// <summary>
        /// The setter ignores assigned values, keeping the title read from the model.
        /// </summary>
        public string ticket_type_issue_title { get => _ticket_type_issue_title; set { } }
        public ImmutableArray<MasterdataTicketStatus> statuses => _statuses;
        public ImmutableArray<MasterdataTicketTransition> transitions => _transitions;

        string IMasterdataProcessTypeProcess.title { get => _ticket_type_issue_title; set { } }
        /// <summary>
        /// Every access creates a fresh immutable array of the statuses cast to the interface;
        /// transitions follow the same pattern.
        /// </summary>
        ImmutableArray<IMasterdataProcessStatus> IMasterdataProcessTypeProcess.statuses =>
            _statuses.OfType<IMasterdataProcessStatus>().ToImmutableArray();
        ImmutableArray<IMasterdataProcessTransition> IMasterdataProcessTypeProcess.transitions =>
            _transitions.OfType<IMasterdataProcessTransition>().ToImmutableArray();
    }
}
