/*
 * Serializable plan of one tour on one day. It records the tour and starting point it belongs to,
 * its shop visits, the route, the minute budget and minutes used, and the protection radii.
 * IsStartingpointId and IsTourId let callers in the assembly filter days by owner using the
 * identifiers' equality operator.
 */
using static ALVITIA.Retail.Tourplanner.Algorithm.Routes;
using Newtonsoft.Json;
using System.Collections.Generic;
using Result = ALVITIA.Retail.Tourplanner.Algorithm.Routes.Result;

namespace ALVITIA.Retail.Tourplanner.Algorithm
{
    [JsonObject( MemberSerialization.OptOut )]
    public sealed class AlgorithmTourDay : AlgorithmObject
    {
        [JsonProperty( "tour_id" )]
        public TourplannerTourIdentifier TourId { get; set; }

        [JsonProperty( "startingpoint_id" )]
        public TourplannerStartingpointIdentifier StartingpointId { get; set; }

        [JsonProperty( "day_number" )]
        public DayNumber DayNumber { get; set; }

        [JsonProperty( "shop_visits" )]
        public readonly List<AlgorithmShopVisit> ShopVisits = new List<AlgorithmShopVisit>();

        /// <summary>
        /// Starts as Result.EMPTY, so a day without a computed route still holds a route value.
        /// </summary>
        [JsonProperty( "route" )]
        public Result Route { get; set; } = Result.EMPTY;

        [JsonProperty( "minutes_max" )]
        public MinutesInterval MinutesMax { get; set; }

        [JsonProperty( "minutes_used" )]
        public MinutesInterval MinutesUsed { get; set; }

        [JsonProperty( "protection_radii" )]
        public readonly List<AlgorithmProtectionRadius> ProtectionRadii = new List<AlgorithmProtectionRadius>();

        internal bool IsStartingpointId( TourplannerStartingpointIdentifier startingpoint_id )
        {
            return StartingpointId == startingpoint_id;
        }

        internal bool IsTourId( TourplannerTourIdentifier tour_id )
        {
            return TourId == tour_id;
        }
    }
}
