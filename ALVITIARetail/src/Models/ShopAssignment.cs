/*
 * Immutable link from a shop to a tour and a startingpoint within a rollout, storing only
 * identifiers and a mode. Shop, Tour and Startingpoint resolve those identifiers through the
 * rollout on every access, so they see the rollout's current objects.
 */
using ALVITIA.Retail.Tourplanner.Algorithm;
using ALVITIA.Tourplanner;

namespace ALVITIA.Models
{
    public readonly struct ShopAssignment
    {
        public readonly Rollout Rollout;

        public readonly ShopAssignmentMode Mode;

        public readonly ShopIdentifier ShopId;

        public readonly TourplannerTourIdentifier TourId;

        public readonly TourplannerStartingpointIdentifier StartingpointId;

        public RolloutShop Shop => Rollout.GetShopById(ShopId);
        public RolloutTour Tour => Rollout.Tours.GetTourById(TourId);
        public RolloutStartingpoint Startingpoint => Rollout.Startingpoints.GetStartingpointById(StartingpointId);

        /// <summary>
        /// A default identifier means no link; Tour and Startingpoint then return null, because the
        /// collection lookups return null for default ids.
        /// </summary>
        public bool HasTour => TourId != default;
        public bool HasStartingpoint => StartingpointId != default;

        public ShopAssignment(Rollout rollout, ShopAssignmentMode mode, ShopIdentifier shop_id, TourplannerTourIdentifier tour_id, TourplannerStartingpointIdentifier startingpoint_id)
        {
            Rollout = rollout;
            Mode = mode;
            ShopId = shop_id;
            TourId = tour_id;
            StartingpointId = startingpoint_id;
        }
    }
}
