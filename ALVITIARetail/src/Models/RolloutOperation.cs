/*
 * Mirrors one operation row in a rollout. The constructor copies its identifiers, subtitle and
 * planned worktime, and splits its comma-separated team field into team names. Initialize later
 * links the operation to its operation-shop objects by operation id, and the shop count and
 * day-number range are read from those links.
 */
using System;
using System.Collections.Immutable;
using System.Linq;

using ALVITIA.Retail.Tourplanner.Algorithm;
using ALVITIA.Standard;

namespace ALVITIA.Models
{
    public sealed class RolloutOperation : RolloutObject
    {
        public readonly OperationModel Operation;
        public ImmutableArray<RolloutOperationShop> OperationShops;
        public readonly OperationIdentifier id;
        public readonly ServerIdentifier server_id;
        public readonly string operation_subtitle;
        public readonly int WorktimePlanned;
        public readonly ImmutableArray<TeamName> OperationTeams;

        internal RolloutOperation(OperationModel operation, Rollout rollout) : base(rollout)
        {
            Operation = operation ?? throw new ArgumentNullException(nameof(operation));
            id = operation.id;
            server_id = operation.server_id;
            operation_subtitle = operation.operation_subtitle;
            WorktimePlanned = operation.operation_worktime_planned;

            // Empty pieces are dropped, so "A,,B" gives A and B. A null or empty field yields one
            // empty team name, which MatchesRolloutTeam treats as matching every team.
            string[] teams = (operation.operation_team ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (teams.Length == 0) {
                teams = new[] { string.Empty };
            }
            OperationTeams = teams.Select(s => new TeamName(s)).ToImmutableArray();
        }

        internal void Initialize(ImmutableArray<RolloutShop> shops, ImmutableArray<RolloutOperation> operations, ImmutableArray<RolloutOperationShop> operation_shops)
        {
            // Must run before CountShops or the day-number properties are read, since
            // OperationShops stays a default array until then.
            OperationShops = operation_shops.Where(os => os.operation_id == id).ToImmutableArray();
        }

        public int CountShops { get { return OperationShops.Length; } }

        /// <summary>
        /// Null when no shops are linked; otherwise the lowest ResultDaynumber among the linked
        /// shops, whose AlgorithmResult must already be set.
        /// </summary>
        public int? _daynumber_min { get { return OperationShops.Length == 0 ? (int?)null : OperationShops.Min(os => os.Shop.AlgorithmResult.ResultDaynumber); } }
        public int? _daynumber_max { get { return OperationShops.Length == 0 ? (int?)null : OperationShops.Max(os => os.Shop.AlgorithmResult.ResultDaynumber); } }

        public string OperationTeamsAsString { get { return OperationTeams.Join(", "); } }

        public bool MatchesRolloutTeam(RolloutTeam team)
        {
            if (team == null) { return true; }

            if (string.IsNullOrEmpty(team.NameAsString)) {
                return true;
            }

            // An empty team name, or one that is a prefix of the team's name, matches, e.g.
            // "North" matches "North-2".
            return OperationTeams.Any(ot => string.IsNullOrEmpty(ot.Name) || team.NameAsString.StartsWith(ot.Name));
        }

        public override void ReceiveSpecialEvent(RolloutSpecialEvent e)
        {
            if (e == RolloutSpecialEvent.OUTPUT_UPDATED) {
                SetChanged();
            }
        }
    }
}
