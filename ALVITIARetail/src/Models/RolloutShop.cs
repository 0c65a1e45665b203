/*
 * Wraps a shop row and its tourplanner row for one rollout. It exposes the shop's tour assignment,
 * confirmation status, hardcoded flag and team matching. The constructor copies the shop's fixed
 * fields and looks up its density once. Initialize then links the shop to its operation-shop
 * objects, to the operations they name, and to the teams and subtitles of those operations.
 * Assignment state lives in the tourplanner row, which is matched to tours by title, and the tour
 * getters rebuild a ShopAssignment from it on each call. The two assignment setters update the
 * row, bump the change counter and hand back events for the caller to send.
 */
using System;
using System.Collections.Immutable;
using System.Linq;

using ALVITIA.Retail.Tourplanner.Algorithm;
using ALVITIA.Retail.Tourplanner.Maps;
using ALVITIA.Standard;

namespace ALVITIA.Models
{
    public sealed class RolloutShop : RolloutObject
    {
        public ImmutableArray<RolloutOperationShop> OperationShops;
        public ImmutableArray<RolloutOperation> Operations;
        public ImmutableArray<TeamName> OperationTeams;
        public string OperationSubtitlesAsString { get; private set; }

        public ImmutableArray<MapSelection> PartOfMapSelections;

        private readonly ShopModel _row_shop;
        private readonly TourplannerShopModel _row_tourplanner_shop;

        public readonly ShopIdentifier shop_id;
        public readonly string shop_ext_id1;
        public readonly int shop_prio;
        public readonly int shop_prio_effective;
        public readonly GeographicCoordinates Location;
        public readonly double Density;

        public TourplannerShopModel GetInternal() { return _row_tourplanner_shop; }

        internal RolloutShop(ShopModel shop, Rollout rollout, TourplannerShopModel tourplanner_shop) : base(rollout)
        {
            _row_shop = shop ?? throw new ArgumentNullException(nameof(shop));
            _row_tourplanner_shop = tourplanner_shop ?? throw new ArgumentNullException(nameof(tourplanner_shop));
            shop_id = shop.id;
            shop_ext_id1 = shop.shop_ext_id1;
            shop_prio = shop.shop_prio;
            shop_prio_effective = shop.shop_prio_effective;
            Location = shop.Location;
            // Density is looked up once at the shop's location and is not refreshed afterwards.
            Density = rollout.GlobalData.Densities.FindDensity(shop.Location);

            // Starts empty; ReceiveSpecialEvent refills it on MAP_SELECTION_CHANGED.
            PartOfMapSelections = ImmutableArray<MapSelection>.Empty;
        }

        internal void Initialize(ImmutableArray<RolloutShop> shops, ImmutableArray<RolloutOperation> operations, ImmutableArray<RolloutOperationShop> operation_shops)
        {
            OperationShops = operation_shops.Where(os => os.shop_id == shop_id).ToImmutableArray();

            OperationIdentifier[] operation_ids = OperationShops.Select(os => os.operation_id).ToArray();
            // Operations are found through the operation ids on this shop's operation-shop
            // objects, so an operation without such a link is left out.
            Operations = operations.Where(o => o.id.IsAny(operation_ids)).ToImmutableArray();

            // Teams are merged across all linked operations with duplicates removed; a shop with
            // no operations ends up with no teams.
            OperationTeams = Operations.SelectMany(o => o.OperationTeams).Distinct().ToImmutableArray();

            // Subtitles are deduplicated, empty ones are dropped and the rest are sorted, e.g.
            // "B", "", "A", "B" give "A, B".
            OperationSubtitlesAsString = Operations
                .Select(o => o.operation_subtitle ?? string.Empty)
                .Where(s => !string.IsNullOrEmpty(s))
                .Distinct()
                .OrderBy(s => s)
                .Join(", ");
        }

        public ShopAssignment GetShopAssignment()
        {
            // The tour is found by the title stored in the tourplanner row; if no tour matches,
            // the assignment carries tour id 0.
            var tour = Rollout.Tours.GetTourByTitle(_row_tourplanner_shop.TourTitle);

            // Only the HARDCODED source gives HARDCODED mode; ALGO and any other source count as
            // OPTIMIZED.
            return new ShopAssignment(
                Rollout,
                (_row_tourplanner_shop.AssignmentSource == AssignmentSource.HARDCODED) ? ShopAssignmentMode.HARDCODED : ShopAssignmentMode.OPTIMIZED,
                shop_id,
                tour?.tour_id ?? 0,
                _row_tourplanner_shop.tourplanner_shop_tourplanner_startingpoint_id);
        }

        public bool HasShopAssignment(TourplannerTourIdentifier tour_id)
        {
            // An unknown tour id falls back to the default title, so it matches a shop whose
            // stored title is also the default.
            TourTitle title = Rollout.Tours.GetTourById(tour_id)?.Title ?? default;
            return (_row_tourplanner_shop.TourTitle == title);
        }

        /// <summary>
        /// Puts the shop on a tour (by the tour's title; id 0 takes it off every tour) and a
        /// starting point, from the given source. Like SetIsHardcoded, the events are returned
        /// for the caller to fire after a batch of changes.
        /// </summary>
        public void SetShopAssignment(TourplannerTourIdentifier tour_id, TourplannerStartingpointIdentifier startingpoint_id, AssignmentSource source, out RolloutSpecialEventDelegate delayed_events)
        {
            // Only the tour's title is stored, so an id with no tour stores the default title.
            _row_tourplanner_shop.TourTitle = Rollout.Tours.GetTourById(tour_id)?.Title ?? default;
            _row_tourplanner_shop.tourplanner_shop_tourplanner_startingpoint_id = startingpoint_id;
            _row_tourplanner_shop.AssignmentSource = source;

            // The change counter is bumped at once, while the five rebuild and invalidation events
            // wait in the delegate until the caller invokes it.
            SetChanged();
            delayed_events = delegate {
                Rollout.SendSpecialEvent(RolloutSpecialEvent.COMMAND_DATA_ASSIGNMENT_REBUILD);
                Rollout.SendSpecialEvent(RolloutSpecialEvent.COMMAND_DATA_TEAM_REBUILD);
                Rollout.SendSpecialEvent(RolloutSpecialEvent.COMMAND_INVALIDATE_MAP);
                Rollout.SendSpecialEvent(RolloutSpecialEvent.COMMAND_GRID_SHOP_REBUILD);
                Rollout.SendSpecialEvent(RolloutSpecialEvent.COMMAND_GRID_STARTINGPOINT_REBUILD);
            };
        }

        /// <summary>
        /// Each call builds a new ShopAssignment from the row, so these values are current but not
        /// cached.
        /// </summary>
        public RolloutStartingpoint GetStartingpoint() => GetShopAssignment().Startingpoint;

        public RolloutTour GetTour() => GetShopAssignment().Tour;
        public TourTitle GetTourTitle() => GetTour()?.Title ?? default;

        public string shop_name => _row_shop.shop_name;
        public string shop_addr_street => _row_shop.shop_addr_street;
        public string shop_addr_zip => _row_shop.shop_addr_zip;
        public string shop_addr_city => _row_shop.shop_addr_city;
        public string shop_account => _row_shop.shop_account;
        public int shop_is_sis => _row_shop.shop_is_sis;

        public int WorktimePlanned { get; set; }

        public string OperationTeamsAsString => OperationTeams.Join(", ");

        public AlgorithmResultOfShop AlgorithmResult { get; set; }

        // This method returns the IsHardcoded boolean for the given shop.
        public bool? GetIsHardcodedNullable()
        {
            // Null when the assignment has no tour; otherwise true exactly for HARDCODED mode.
            var shopAssignment = GetShopAssignment();
            if (shopAssignment.HasTour) { return (shopAssignment.Mode == ShopAssignmentMode.HARDCODED); }
            return null;
        }

        public ConfirmationStatus GetConfirmationStatus() { return _row_tourplanner_shop.ConfirmationStatus; }
        public void SetConfirmationStatus(ConfirmationStatus value)
        {
            _row_tourplanner_shop.ConfirmationStatus = value;
            SetChanged();
        }

        /// <summary>
        /// Both the plain and the final form of each status count.
        /// </summary>
        public bool IsConfirmationStatusAccepted() => _row_tourplanner_shop.ConfirmationStatus.IsAny(ConfirmationStatus.ACCEPTED, ConfirmationStatus.ACCEPTED_FINAL);
        public bool IsConfirmationStatusDeclined() => _row_tourplanner_shop.ConfirmationStatus.IsAny(ConfirmationStatus.DECLINED, ConfirmationStatus.DECLINED_FINAL);

        /// <summary>
        /// Unlike GetIsHardcodedNullable, this reads the mode even when no tour is found.
        /// </summary>
        public bool GetIsHardcoded() => (GetShopAssignment().Mode == ShopAssignmentMode.HARDCODED);

        /// <summary>
        /// The source is set to hardcoded (true) or back to the algorithm's (false) only when a
        /// tour exists. The events are returned, not sent, so the caller can fire them after a
        /// batch of changes.
        /// </summary>
        public void SetIsHardcoded(bool value, out RolloutSpecialEventDelegate delayed_events)
        {
            // Without a tour the source stays as it is, yet the counter is still bumped and the
            // events are still returned.
            if (GetShopAssignment().HasTour) {
                _row_tourplanner_shop.AssignmentSource = value ? AssignmentSource.HARDCODED : AssignmentSource.ALGO;
            }

            SetChanged();
            delayed_events = delegate {
                Rollout.SendSpecialEvent(RolloutSpecialEvent.HARDCODED_SHOPS_CHANGED);
                Rollout.SendSpecialEvent(RolloutSpecialEvent.COMMAND_DATA_ASSIGNMENT_REBUILD);
                Rollout.SendSpecialEvent(RolloutSpecialEvent.COMMAND_DATA_TEAM_REBUILD);
                Rollout.SendSpecialEvent(RolloutSpecialEvent.COMMAND_INVALIDATE_MAP);
                Rollout.SendSpecialEvent(RolloutSpecialEvent.COMMAND_GRID_SHOP_REBUILD);
            };
        }

        // "_handleSetChanged" handles the case there is a change in a field of the Shop Class.
        protected override void _handleSetChanged()
        {
        }

        // a shop matches a team if one of its operation teams is empty or a prefix of the team name
        public bool MatchesRolloutTeam(RolloutTeam team)
        {
            // A missing team, or a team without a name, matches every shop; a shop with no
            // operation teams matches no named team.
            if (team == null) { return true; }

            if (string.IsNullOrEmpty(team.NameAsString)) {
                return true;
            }

            return OperationTeams.Any(ot => string.IsNullOrEmpty(ot.Name) || team.NameAsString.StartsWith(ot.Name));
        }

        public override void ReceiveSpecialEvent(RolloutSpecialEvent e)
        {
            if (e == RolloutSpecialEvent.MAP_SELECTION_CHANGED) {
                // Membership is recomputed from the context's current selections by asking each
                // selection whether it contains this shop.
                PartOfMapSelections = Context.CurrentMapSelections.Where(ms => ms.ContainsShop(this)).ToImmutableArray();
            }
        }
    }
}
