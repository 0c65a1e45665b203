/*
 * Maps rows of the "region_area_zoning" table to a model with two columns, a link to a region area
 * row and a zip pattern string. Each property reads and writes its column through GetPropertyValue
 * and SetPropertyValue, keyed by a fixed PropertyNameHash. RegionAreaZoningTable registers the
 * same column names and types with the base Table. GetRegionArea follows the stored region area id
 * to the related RegionAreaModel.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace ALVITIA.Models
{
    [Table("region_area_zoning")]
    public sealed class RegionAreaZoningModel : Model<RegionAreaZoningTable>
    {
        public RegionAreaZoningModel(ModelParameters parameters) : base(parameters) { }

        /// <summary>
        /// The parameterless constructor builds a temporary model, not one bound to a server row.
        /// </summary>
        private RegionAreaZoningModel() : base(new ModelParameters() { Mode = ModelCreationMode.CreateTemporary }) { }

        /// <summary>
        /// Newtonsoft uses this constructor when deserializing, so a JSON object with server_id and
        /// id yields a model in CreateFromServer mode for that row.
        /// </summary>
        [JsonConstructor]
        private RegionAreaZoningModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id) : base(new ModelParameters() { Mode = ModelCreationMode.CreateFromServer, server_id = server_id, id = id }) { }

        public RegionAreaModel GetRegionArea()
        {
            // GetRelated returns a list. A null list gives null, and an empty list also gives null
            // through FirstOrDefault.
            IReadOnlyList<RegionAreaModel> related = GetRelated<RegionAreaModel>(region_area_zoning_region_area_id);
            if (related is null) return null;
            return related.FirstOrDefault();
        }

        [Column("region_area_zoning_region_area_id"), JsonProperty("region_area_zoning_region_area_id"), Indexed]
        public RowIdentifier region_area_zoning_region_area_id
        {
            get => GetPropertyValue<RowIdentifier>((PropertyNameHash)1541640022907384805L);
            set => SetPropertyValue<RowIdentifier>((PropertyNameHash)1541640022907384805L, value);
        }

        [Column("region_area_zoning_zip_pattern"), JsonProperty("region_area_zoning_zip_pattern")]
        public string region_area_zoning_zip_pattern
        {
            // A column with no stored value reads back as an empty string, so callers never see
            // null here.
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-5812743747689528501L))) ?? string.Empty;
            set => SetPropertyValue<string>(unchecked((PropertyNameHash)(-5812743747689528501L)), value);
        }
    }

    public sealed class RegionAreaZoningTable : Table
    {
        public RegionAreaZoningTable() : base("region_area_zoning", typeof(RegionAreaZoningModel))
        {
            // The true argument pairs with the Indexed attribute on this property.
            AddMapping("region_area_zoning_region_area_id", typeof(RowIdentifier), true);
            AddMapping("region_area_zoning_zip_pattern", typeof(string));
        }
    }
}
