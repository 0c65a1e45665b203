/*
 * Base type giving result parts a serialized Parent link to an AlgorithmResult.
 */
using Newtonsoft.Json;

namespace ALVITIA.Retail.Tourplanner.Algorithm
{
    public abstract class AlgorithmObject
    {
        [JsonProperty( "parent" )]
        public AlgorithmResult Parent { get; set; }
    }
}
