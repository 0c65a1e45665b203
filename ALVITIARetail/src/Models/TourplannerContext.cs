/*
 * Holds per-rollout tour planner state and writes an algorithm result back into the rollout's
 * shops and starting points. SelectTour and UpdateSumValues call handlers that start as
 * Events.Empty and are replaced through the matching Set methods. The constructor registers the
 * instance as the rollout's Context. WriteToModels first updates shop assignments, then, for each
 * valid starting point, computes kilometre and day totals and numbers the shop visits.
 */
using ALVITIA.Diagnostics;
using ALVITIA.Expressions;
using ALVITIA.Models.Helpers;
using ALVITIA.Models.Providers;
using ALVITIA.Retail.Tourplanner.Algorithm;
using ALVITIA.Retail.Tourplanner.Algorithm.Helpers;
using ALVITIA.Retail.Tourplanner.Algorithm.Rules;
using ALVITIA.Retail.Tourplanner.Maps;
using System;
using System.Collections.Immutable;
using System.Linq;

namespace ALVITIA.Models
{
    public sealed class TourplannerContext : RolloutObject
    {
        /// <summary>
        /// Starting from a method group rather than null means SelectTour and UpdateSumValues can
        /// be called before any handler is set without a null delegate.
        /// </summary>
        private Action<RolloutStartingpoint> func_SelectTour = Events.Empty<RolloutStartingpoint>;
        private Action<AlgorithmResult> func_UpdateSumValues = Events.Empty<AlgorithmResult>;

        public void SelectTour(RolloutStartingpoint tour) =>
            func_SelectTour(tour);

        public void SetSelectTourFunc(Action<RolloutStartingpoint> value) =>
            func_SelectTour = value;

        public void UpdateSumValues(AlgorithmResult output) =>
            func_UpdateSumValues(output);

        public void SetUpdateSumValuesFunc(Action<AlgorithmResult> value) =>
            func_UpdateSumValues = value;

        public ImmutableArray<MapSelection> CurrentMapSelections = ImmutableArray<MapSelection>.Empty;
        public UnixTimestamp LastSaveTime { get; set; }
        public AlgorithmResult AlgorithmResult;
        public bool IsLoggingAllowed;

        public TourplannerContext(Rollout rollout) : base(rollout)
        {
            rollout.Context = this;
            IsLoggingAllowed = true;
        }

        /// <summary>
        /// Special events are ignored by this context.
        /// </summary>
        public override void ReceiveSpecialEvent(RolloutSpecialEvent e)
        {
        }
        
        internal void WriteToModels(AlgorithmResult algorithm_result)
        {
            // A null result leaves every shop and starting point untouched.
            if (algorithm_result is null)
            {
                return;
            }
            foreach (RolloutShop s in Rollout.Shops)
            {
                if (algorithm_result.Assignments.TryGetValue(s.shop_id, out SerializableShopAssignment sa))
                {
                    ShopAssignment ssdb = s.GetShopAssignment();
                    // Shops with a tour and HARDCODED mode keep their assignment. Every other shop
                    // that has an entry in the result gets the algorithm's tour and starting
                    // point, tagged as ALGO, and shops without an entry are not touched.
                    if (ssdb.HasTour && ssdb.Mode == ShopAssignmentMode.HARDCODED)
                    {
                    }
                    else
                    {
                        s.SetShopAssignment(sa.TourId, sa.StartingpointId, AssignmentSource.ALGO, out RolloutSpecialEventDelegate event_delegate);
                    }
                }
            }
            foreach (RolloutStartingpoint sp in Rollout.Startingpoints.EnumerateValid())
            {
                TourplannerStartingpointIdentifier startingpoint_id = sp.startingpoint_id;
                ImmutableArray<AlgorithmTourDay> tour_days =
                    algorithm_result.TourDays
                        .Where(d => d.IsStartingpointId(startingpoint_id))
                        .ToImmutableArray();
                // Total route distance of this starting point's days, converted to kilometres.
                double result_km = tour_days.Sum(day => day.Route.DistanceTotal).ToKilometers();
                // A day using more than 70% of its minute budget counts as one full day, while
                // other days add MinutesUsed / MinutesMax. For example, with a 480-minute budget,
                // 400 minutes exceeds 336 and counts as 1.
                double result_days = tour_days.Count(day => day.MinutesUsed > day.MinutesMax * 0.7) +
                    (double)tour_days.Where(day => day.MinutesUsed <= day.MinutesMax * 0.7).Sum(day => day.MinutesUsed / day.MinutesMax);
                sp.AlgorithmResult = new AlgorithmResultOfStartingpoint(result_km, result_days);
                // Write AlgorithmResultOfShop
                int shop_number = 0;
                // shop_number holds the visits on earlier days of this starting point, so visit
                // numbers run on across days. With 3 visits on day one, the second visit of day
                // two gets 3 + 1 + 1 = 5.
                foreach (AlgorithmTourDay day in tour_days)
                {
                    for (int j = 0; j < day.ShopVisits.Count; j++)
                    {
                        AlgorithmShopVisit shop_visit = day.ShopVisits[j];
                        ShopIdentifier shop_id = shop_visit.ShopId;
                        // Visits whose shop id is not in the rollout are skipped. A shop visited
                        // more than once keeps the numbers of the last visit written.
                        if (Rollout.Shops.FirstOrDefault(s => s.shop_id == shop_id) is RolloutShop shop)
                        {
                            // The day number is stored as DayNumber.Value plus one.
                            int? visit_day_number = day.DayNumber.Value + 1;
                            int? visit_number_of_day = shop_number + j + 1;
                            shop.AlgorithmResult = new AlgorithmResultOfShop(visit_day_number, visit_number_of_day);
                            shop.SetChanged();
                        }
                    }
                    shop_number += day.ShopVisits.Count;
                }
                // A starting point with no tour days still gets a result built from empty sums and
                // is marked changed.
                sp.SetChanged();
            }
        }
    }
}
