/*
 * Wraps a request issue type model as an IMasterdataProcessTypeProcess, reading its title once in
 * the constructor. The status and transition arrays are set to empty in the constructor and are
 * readonly, so both the concrete and the interface views return no entries.
 */
using ALVITIA.Retail.Tourplanner.Algorithm;
using Newtonsoft.Json;
using System.Collections.Immutable;
using System.Linq;

namespace ALVITIA.Models
{
    /// <summary>
    /// With opt-in serialization Newtonsoft.Json handles only members marked with a JSON attribute,
    /// and no member in this class carries one.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public sealed class MasterdataRequestListTypeIssue : MasterdataObject, IMasterdataProcessTypeProcess
    {
        private readonly RequestListTypeIssueModel _type_issue;
        private readonly string _request_type_issue_title;
        private readonly ImmutableArray<MasterdataRequestStatus> _statuses;
        private readonly ImmutableArray<MasterdataRequestTransition> _transitions;

        public MasterdataRequestListTypeIssue(RequestListTypeIssueModel type_issue)
        {
            _type_issue = type_issue;
            _request_type_issue_title = type_issue.request_type_issue_title;
            _statuses = ImmutableArray<MasterdataRequestStatus>.Empty;
            _transitions = ImmutableArray<MasterdataRequestTransition>.Empty;
        }

        /// <summary>
        /// The empty setter ignores every assignment, so the title always stays the one read from
        /// the model.
        /// </summary>
        public string request_type_issue_title { get => _request_type_issue_title; set { } }
        public ImmutableArray<MasterdataRequestStatus> statuses => _statuses;
        public ImmutableArray<MasterdataRequestTransition> transitions => _transitions;

        string IMasterdataProcessTypeProcess.title { get => _request_type_issue_title; set { } }
        /// <summary>
        /// Each read builds a new immutable array by casting the concrete statuses to the interface
        /// type; the transitions below are handled the same way.
        /// </summary>
        ImmutableArray<IMasterdataProcessStatus> IMasterdataProcessTypeProcess.statuses =>
            _statuses.OfType<IMasterdataProcessStatus>().ToImmutableArray();
        ImmutableArray<IMasterdataProcessTransition> IMasterdataProcessTypeProcess.transitions =>
            _transitions.OfType<IMasterdataProcessTransition>().ToImmutableArray();
    }
}
