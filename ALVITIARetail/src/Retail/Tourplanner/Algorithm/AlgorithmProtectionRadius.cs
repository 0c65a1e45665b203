/*
 * Serializable form of a protection radius, produced by IntermediateProtectionRadius.ToResult,
 * that ties a circle to a tour, a starting point and a day window. ContainsPoint holds only when
 * the location lies within Radius of Center and the current day passes IsActive.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace ALVITIA.Retail.Tourplanner.Algorithm
{
    [JsonObject( MemberSerialization.OptOut )]
    public sealed class AlgorithmProtectionRadius
    {
        [JsonProperty( "tour_id" )]
        public TourplannerTourIdentifier TourId { get; set; }

        [JsonProperty( "startingpoint_id" )]
        public TourplannerStartingpointIdentifier StartingpointId { get; set; }

        [JsonProperty( "center" )]
        public GeographicCoordinates Center;

        [JsonProperty( "radius" )]
        public Distance Radius;

        [JsonProperty( "day_number_created" )]
        public DayNumber DayNumberCreated;

        [JsonProperty( "day_number_age_max" )]
        public DayNumber DayNumberMax;

        [MethodImpl( MethodImplOptions.AggressiveInlining )]
        public bool ContainsPoint( GeographicCoordinates loc, DayNumber dayNumberCurrent )
        {
            return Center.Distance( loc ) <= Radius && IsActive( dayNumberCurrent );
        }

        [MethodImpl( MethodImplOptions.AggressiveInlining )]
        public bool IsActive( DayNumber dayNumberCurrent )
        {
            // Both ends are inclusive: created 5 and max 7 is active on days 5, 6 and 7, and
            // inactive on days 4 and 8.
            return dayNumberCurrent >= DayNumberCreated && dayNumberCurrent <= DayNumberMax;
        }
    }
}
