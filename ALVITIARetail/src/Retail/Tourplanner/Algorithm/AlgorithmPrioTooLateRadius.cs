/*
 * Serializable record of a circle with a prio group and shop count, filled by
 * IntermediatePrioTooLateRadius.ToResult for the algorithm result.
 */
using Newtonsoft.Json;

namespace ALVITIA.Retail.Tourplanner.Algorithm
{
    [JsonObject( MemberSerialization.OptOut )]
    public sealed class AlgorithmPrioTooLateRadius
    {
        [JsonProperty( "center" )]
        public GeographicCoordinates Center;

        [JsonProperty( "radius" )]
        public Distance Radius;

        [JsonProperty( "prio_group" )]
        public int PrioGroup;

        [JsonProperty( "count_shops" )]
        public int CountShops;
    }
}
