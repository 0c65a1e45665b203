/*
 * Serializable record of one planned shop visit: which shop, on which tour and starting point, on
 * which day and in which minute window. It inherits the Parent link from AlgorithmObject and is
 * held in AlgorithmTourDay.ShopVisits.
 */
using Newtonsoft.Json;

namespace ALVITIA.Retail.Tourplanner.Algorithm
{
    [JsonObject( MemberSerialization.OptOut )]
    public sealed class AlgorithmShopVisit : AlgorithmObject
    {
        [JsonProperty( "tour_id" )]
        public TourplannerTourIdentifier TourId { get; set; }

        [JsonProperty( "startingpoint_id" )]
        public TourplannerStartingpointIdentifier StartingpointId { get; set; }

        [JsonProperty( "shop_id" )]
        public ShopIdentifier ShopId { get; set; }

        [JsonProperty( "day_number" )]
        public DayNumber DayNumber { get; set; }

        [JsonProperty( "minutes_from" )]
        public MinutesInterval TimeFrom { get; set; }

        [JsonProperty( "minutes_to" )]
        public MinutesInterval TimeTo { get; set; }
    }
}
