/*
 * Models one competitor postool row over the competitor_postool table, keeping each column value
 * in keyed property storage in the base model. Link columns hold row identifiers of a shop, a
 * competitor and a postool type, and each Get helper resolves one through GetRelated, returning
 * the first match or null. AssignToShop always sets the competitor link and raises a zero amount
 * to one; only a change of shop rewrites the shop link and both timestamps. The display name comes
 * from the linked type's title, and GetDivision from the linked competitor, each with a fallback
 * when nothing is found.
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
    /// Generic argument ties the model to CompetitorPostoolTable; both must agree on every column
    /// name and type.
    /// </summary>
    [Table("competitor_postool")]
    public sealed class CompetitorPostoolModel : Model<CompetitorPostoolTable>
    {
        /// <summary>
        /// The caller-supplied parameters decide the creation mode and identifiers.
        /// </summary>
        public CompetitorPostoolModel(ModelParameters parameters) : base(parameters) { }

        /// <summary>
        /// Starts a model in New mode without identifiers.
        /// </summary>
        private CompetitorPostoolModel() : base(new ModelParameters{Mode = ModelCreationMode.New}) {}

        /// <summary>
        /// Chosen by Newtonsoft.Json during deserialization; server_id and id come from the JSON by
        /// name and put the model in Loaded mode, after which the other columns go through their
        /// setters.
        /// </summary>
        [JsonConstructor]
        private CompetitorPostoolModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id) : base(new ModelParameters{Mode = ModelCreationMode.Loaded, server_id = server_id, id = id}) {}



        #region Helper methods

        public ShopModel GetShop()
        {
            // Returns null when GetRelated gives null or no rows, even though the return type is
            // not marked nullable; only the first of several matches is kept.
            IReadOnlyList<ShopModel> models = this.GetRelated<ShopModel>(this.competitor_postool_shop_id);
            return models?.FirstOrDefault<ShopModel>();
        }

        public CompetitorModel GetCompetitor()
        {
            // Competitor lookup by the stored competitor id; a Zero id from AssignToShop is passed
            // through unchanged.
            IReadOnlyList<CompetitorModel> models = this.GetRelated<CompetitorModel>(this.competitor_postool_competitor_id);
            return models?.FirstOrDefault<CompetitorModel>();
        }

        public ListTypeCompetitorPostoolModel GetListTypeCompetitorPostool()
        {
            // Type lookup that feeds the display names; null means they fall back to the
            // translated label.
            IReadOnlyList<ListTypeCompetitorPostoolModel> models = this.GetRelated<ListTypeCompetitorPostoolModel>(this.competitor_postool_type_competitor_postool_id);
            return models?.FirstOrDefault<ListTypeCompetitorPostoolModel>();
        }

        #endregion




        #region Columns

        [Column("competitor_postool_amount")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        [JsonProperty("competitor_postool_amount")]
        public UInt32 competitor_postool_amount
        {
            get
            {
                // Stored as unsigned, so the AssignToShop check for a value at or below zero is in
                // effect a check for zero.
                return this.GetPropertyValue<UInt32>(11344251671194822100);
            }
            set
            {
                this.SetPropertyValue(11344251671194822100, value);
            }
        }

        [Column("competitor_postool_comment")]
        [JsonProperty("competitor_postool_comment")]
        public String competitor_postool_comment
        {
            get
            {
                // A null or unset value reads as String.Empty; the setter stores the value as
                // given.
                return this.GetPropertyValue<String>(7446348060571607403) ?? String.Empty;
            }
            set
            {
                // Must stay paired with the getter's key so written comments read back.
                this.SetPropertyValue(7446348060571607403, value);
            }
        }

        [Column("competitor_postool_competitor_id")]
        [JsonProperty("competitor_postool_competitor_id")]
        public RowIdentifier competitor_postool_competitor_id
        {
            get
            {
                // Holds RowIdentifier.Zero after AssignToShop is called with no competitor.
                return this.GetPropertyValue<RowIdentifier>(5330614951019223511);
            }
            set
            {
                this.SetPropertyValue(5330614951019223511, value);
            }
        }

        [Column("competitor_postool_location_score")]
        [JsonProperty("competitor_postool_location_score")]
        public String competitor_postool_location_score
        {
            get
            {
                // Held as text rather than a number; reads as String.Empty when unset.
                return this.GetPropertyValue<String>(9228925790621975033) ?? String.Empty;
            }
            set
            {
                this.SetPropertyValue(9228925790621975033, value);
            }
        }

        [Column("competitor_postool_photo_count")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        [JsonProperty("competitor_postool_photo_count")]
        public UInt32 competitor_postool_photo_count
        {
            get
            {
                return this.GetPropertyValue<UInt32>(15238552824208147204);
            }
            set
            {
                this.SetPropertyValue(15238552824208147204, value);
            }
        }

        [Column("competitor_postool_shop_asset_guid")]
        [JsonProperty("competitor_postool_shop_asset_guid")]
        public String competitor_postool_shop_asset_guid
        {
            get
            {
                // Reads as String.Empty when unset.
                return this.GetPropertyValue<String>(5525845753418475834) ?? String.Empty;
            }
            set
            {
                this.SetPropertyValue(5525845753418475834, value);
            }
        }

        [Column("competitor_postool_shop_id")]
        [JsonProperty("competitor_postool_shop_id")]
        public RowIdentifier competitor_postool_shop_id
        {
            get
            {
                // AssignToShop compares this with the given shop's id before touching the
                // timestamps.
                return this.GetPropertyValue<RowIdentifier>(307075614555208564);
            }
            set
            {
                this.SetPropertyValue(307075614555208564, value);
            }
        }

        [Column("competitor_postool_time_delivery")]
        [JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
        [JsonProperty("competitor_postool_time_delivery")]
        public UnixTimestamp competitor_postool_time_delivery
        {
            get
            {
                return this.GetPropertyValue<UnixTimestamp>(13739496265829884501);
            }
            set
            {
                this.SetPropertyValue(13739496265829884501, value);
            }
        }

        [Column("competitor_postool_time_pickup")]
        [JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
        [JsonProperty("competitor_postool_time_pickup")]
        public UnixTimestamp competitor_postool_time_pickup
        {
            get
            {
                return this.GetPropertyValue<UnixTimestamp>(18069868207741677142);
            }
            set
            {
                this.SetPropertyValue(18069868207741677142, value);
            }
        }

        [Column("competitor_postool_type_competitor_postool_id")]
        [JsonProperty("competitor_postool_type_competitor_postool_id")]
        public RowIdentifier competitor_postool_type_competitor_postool_id
        {
            get
            {
                // Link used by GetListTypeCompetitorPostool for the display name.
                return this.GetPropertyValue<RowIdentifier>(329618469046787176);
            }
            set
            {
                this.SetPropertyValue(329618469046787176, value);
            }
        }

        #endregion




        #region Relations

        public Division? GetDivision()
        {
            // Uses the competitor's division when both the competitor and its division exist;
            // otherwise a new Division with Zero identifiers and the CM name is built, so a value
            // is always returned.
            return GetCompetitor()?.GetDivision() ?? new Division(_wrapper, server_id, RowIdentifier.Zero, Divisions.CM.ToString(), RowIdentifier.Zero);
        }

        #endregion




        #region Display texts

        protected override String _getDisplayNameLong()
        {
            // Example: with no linked type and id 15 the text is the translation of the key,
            // trailing space included, followed by 15.
            return GetListTypeCompetitorPostool()?.type_competitor_postool_title ?? $"{"#competitor_postool ".Translate()}{id}";
        }

        protected override String _getDisplayNameShort()
        {
            // Gives the same text as the long display name.
            return GetListTypeCompetitorPostool()?.type_competitor_postool_title ?? $"{"#competitor_postool ".Translate()}{id}";
        }

        #endregion




        #region Assignment

        /// <summary>
        /// Sets the competitor link, makes sure the amount is at least one, and relinks the shop
        /// only when it differs from the stored one.
        /// </summary>
        public void AssignToShop(ShopModel? shop, CompetitorModel? competitor)
        {
            // A null competitor clears the link to RowIdentifier.Zero; this runs even when shop is
            // null.
            this.competitor_postool_competitor_id = competitor?.id ?? RowIdentifier.Zero;
            // An amount of 0 becomes 1, and e.g. 3 stays 3; this also runs before the null shop
            // check.
            if (this.competitor_postool_amount <= 0) this.competitor_postool_amount = 1;

            // Without a shop the shop link and both timestamps stay as they were.
            if (shop == null) return;

            // Same shop again, e.g. stored 4 and given 4, returns here so the original delivery
            // time is kept.
            if (this.competitor_postool_shop_id == shop?.id) return;

            // A different shop, e.g. stored 4 and given 6, sets the link to 6, stamps delivery
            // with the current time and resets pickup to Epoch.
            this.competitor_postool_shop_id = shop.id;
            this.competitor_postool_time_delivery = UnixTimestamp.Now;
            this.competitor_postool_time_pickup = UnixTimestamp.Epoch;
        }

        #endregion
    }
}
