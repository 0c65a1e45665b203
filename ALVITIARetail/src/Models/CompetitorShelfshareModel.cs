/*
 * Models one competitor shelfshare row over the competitor_shelfshare table, keeping its five
 * column values in keyed property storage in the base model. Link columns hold row identifiers of
 * a shop, a competitor and a shelfzone type, each resolved by a Get helper through GetRelated to
 * its first match or null. GetDivision relies on the competitor lookup and builds a default
 * division when it finds nothing. The display name is a fixed translated label, without the row
 * id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using ALVITIA.Standard.JsonConverters;

namespace ALVITIA.Models
{
    /// <summary>
    /// Bound to CompetitorShelfshareTable, whose mappings must match the Column properties below.
    /// </summary>
    [Table("competitor_shelfshare")]
    public sealed class CompetitorShelfshareModel : Model<CompetitorShelfshareTable>
    {
        /// <summary>
        /// Creation mode and identifiers come from the caller's parameters.
        /// </summary>
        public CompetitorShelfshareModel(ModelParameters parameters) : base(parameters) { }

        /// <summary>
        /// Starts a model in New mode with no identifiers.
        /// </summary>
        private CompetitorShelfshareModel() : base(new ModelParameters{Mode = ModelCreationMode.New}) {}

        /// <summary>
        /// Newtonsoft.Json builds deserialized models here from the server_id and id JSON
        /// properties, giving Loaded mode; remaining columns are set afterward through their
        /// setters.
        /// </summary>
        [JsonConstructor]
        private CompetitorShelfshareModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id) : base(new ModelParameters{Mode = ModelCreationMode.Loaded, server_id = server_id, id = id}) {}



        #region Helper methods

        public ShopModel GetShop()
        {
            // Null when GetRelated returns null or an empty list; the first entry when several
            // match.
            IReadOnlyList<ShopModel> models = this.GetRelated<ShopModel>(this.competitor_shelfshare_shop_id);
            return models?.FirstOrDefault<ShopModel>();
        }

        public CompetitorModel GetCompetitor()
        {
            // Competitor lookup that GetDivision depends on.
            IReadOnlyList<CompetitorModel> models = this.GetRelated<CompetitorModel>(this.competitor_shelfshare_competitor_id);
            return models?.FirstOrDefault<CompetitorModel>();
        }

        public ListTypeCompetitorShelfzoneModel GetListTypeCompetitorShelfzone()
        {
            // Resolves the shelfzone type row from its link column.
            IReadOnlyList<ListTypeCompetitorShelfzoneModel> models = this.GetRelated<ListTypeCompetitorShelfzoneModel>(this.competitor_shelfshare_type_competitor_shelfzone_id);
            return models?.FirstOrDefault<ListTypeCompetitorShelfzoneModel>();
        }

        /// <summary>
        /// A plain nullable field with no Column attribute, so it is not part of the keyed column
        /// storage; null means no value has been set.
        /// </summary>
        public UInt32? _competitor_shelfshare_share_previous;

        #endregion




        #region Columns

        [Column("competitor_shelfshare_competitor_id")]
        [JsonProperty("competitor_shelfshare_competitor_id")]
        public RowIdentifier competitor_shelfshare_competitor_id
        {
            get
            {
                return this.GetPropertyValue<RowIdentifier>(2057766676922116023);
            }
            set
            {
                this.SetPropertyValue(2057766676922116023, value);
            }
        }

        [Column("competitor_shelfshare_date")]
        [JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
        [JsonProperty("competitor_shelfshare_date")]
        public UnixTimestamp competitor_shelfshare_date
        {
            get
            {
                // Typed as UnixTimestamp, with the written-out converter deciding its JSON form.
                return this.GetPropertyValue<UnixTimestamp>(8436547446146052109);
            }
            set
            {
                this.SetPropertyValue(8436547446146052109, value);
            }
        }

        [Column("competitor_shelfshare_share")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        [JsonProperty("competitor_shelfshare_share")]
        public UInt32 competitor_shelfshare_share
        {
            get
            {
                // Unsigned, so a negative share cannot be stored.
                return this.GetPropertyValue<UInt32>(7937437986774409701);
            }
            set
            {
                this.SetPropertyValue(7937437986774409701, value);
            }
        }

        [Column("competitor_shelfshare_shop_id")]
        [JsonProperty("competitor_shelfshare_shop_id")]
        public RowIdentifier competitor_shelfshare_shop_id
        {
            get
            {
                // Holds the shop's row id used by GetShop.
                return this.GetPropertyValue<RowIdentifier>(417449826269124423);
            }
            set
            {
                this.SetPropertyValue(417449826269124423, value);
            }
        }

        [Column("competitor_shelfshare_type_competitor_shelfzone_id")]
        [JsonProperty("competitor_shelfshare_type_competitor_shelfzone_id")]
        public RowIdentifier competitor_shelfshare_type_competitor_shelfzone_id
        {
            get
            {
                // Holds the shelfzone type's row id used by GetListTypeCompetitorShelfzone.
                return this.GetPropertyValue<RowIdentifier>(2734732744616336963);
            }
            set
            {
                this.SetPropertyValue(2734732744616336963, value);
            }
        }

        #endregion




        #region Relations

        public Division? GetDivision()
        {
            // Falls back to a new Division with Zero identifiers and the CM name when there is no
            // competitor or no division, so a value is always returned.
            return GetCompetitor()?.GetDivision() ?? new Division(_wrapper, server_id, RowIdentifier.Zero, Divisions.CM.ToString(), RowIdentifier.Zero);
        }

        #endregion




        #region Display texts

        protected override String _getDisplayNameLong()
        {
            // Every shelfshare row shows the same translated label; unlike the other competitor
            // models, no type title or id is used.
            return $"{"#competitor_shelfshare".Translate()}";
        }

        protected override String _getDisplayNameShort()
        {
            // Identical to the long display name.
            return $"{"#competitor_shelfshare".Translate()}";
        }

        #endregion
    }
}
