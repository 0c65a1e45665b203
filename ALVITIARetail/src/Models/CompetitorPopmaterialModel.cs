/*
 * Models one competitor popmaterial row over the competitor_popmaterial table, storing every
 * column value through keyed property storage in the base model. Three link columns hold row
 * identifiers of a shop, a competitor and a popmaterial type; each Get helper resolves one of them
 * through GetRelated and takes the first match. AssignToShop always sets the competitor link, but
 * moves the shop link and resets both timestamps only when a different shop is given. The display
 * name and GetDivision use these lookups and fall back to a translated label or a default division
 * when a lookup finds nothing.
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
    /// Binds the model to CompetitorPopmaterialTable, whose column mappings must list the same
    /// names and types as the Column properties below.
    /// </summary>
    [Table("competitor_popmaterial")]
    public sealed class CompetitorPopmaterialModel : Model<CompetitorPopmaterialTable>
    {
        /// <summary>
        /// Passes caller-supplied parameters straight to the base, so the caller decides the
        /// creation mode and identifiers.
        /// </summary>
        public CompetitorPopmaterialModel(ModelParameters parameters) : base(parameters) { }

        /// <summary>
        /// Creates a model in New mode; no server or row identifier is set here.
        /// </summary>
        private CompetitorPopmaterialModel() : base(new ModelParameters{Mode = ModelCreationMode.New}) {}

        /// <summary>
        /// Newtonsoft.Json uses this when deserializing, matching the server_id and id JSON
        /// properties by name, so the model starts in Loaded mode for an existing row; the other
        /// columns are then filled through their setters.
        /// </summary>
        [JsonConstructor]
        private CompetitorPopmaterialModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id) : base(new ModelParameters{Mode = ModelCreationMode.Loaded, server_id = server_id, id = id}) {}



        #region Helper methods

        public ShopModel GetShop()
        {
            // GetRelated is given the stored shop id; if it returns null or an empty list the
            // method returns null despite the non-nullable return type, and with several matches
            // only the first is used.
            IReadOnlyList<ShopModel> models = this.GetRelated<ShopModel>(this.competitor_popmaterial_shop_id);
            return models?.FirstOrDefault<ShopModel>();
        }

        public CompetitorModel GetCompetitor()
        {
            // Same lookup pattern as GetShop, keyed on the competitor link; a Zero id set by
            // AssignToShop is passed through unchanged.
            IReadOnlyList<CompetitorModel> models = this.GetRelated<CompetitorModel>(this.competitor_popmaterial_competitor_id);
            return models?.FirstOrDefault<CompetitorModel>();
        }

        public ListTypeCompetitorPopmaterialModel GetListTypeCompetitorPopmaterial()
        {
            // Resolves the popmaterial type row; both display-name methods depend on this
            // returning null when no type is linked.
            IReadOnlyList<ListTypeCompetitorPopmaterialModel> models = this.GetRelated<ListTypeCompetitorPopmaterialModel>(this.competitor_popmaterial_type_competitor_popmaterial_id);
            return models?.FirstOrDefault<ListTypeCompetitorPopmaterialModel>();
        }

        #endregion




        #region Columns

        [Column("competitor_popmaterial_comment")]
        [JsonProperty("competitor_popmaterial_comment")]
        public String competitor_popmaterial_comment
        {
            get
            {
                // The getter never yields null: an unset or null value reads back as String.Empty,
                // while the setter stores whatever it is given.
                return this.GetPropertyValue<String>(10413478094782471501) ?? String.Empty;
            }
            set
            {
                // Getter and setter must share the same key, otherwise written values would not
                // read back.
                this.SetPropertyValue(10413478094782471501, value);
            }
        }

        [Column("competitor_popmaterial_competitor_id")]
        [JsonProperty("competitor_popmaterial_competitor_id")]
        public RowIdentifier competitor_popmaterial_competitor_id
        {
            get
            {
                // AssignToShop writes RowIdentifier.Zero here when called without a competitor.
                return this.GetPropertyValue<RowIdentifier>(1362844847471873225);
            }
            set
            {
                this.SetPropertyValue(1362844847471873225, value);
            }
        }

        [Column("competitor_popmaterial_photo_count")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        [JsonProperty("competitor_popmaterial_photo_count")]
        public UInt32 competitor_popmaterial_photo_count
        {
            get
            {
                return this.GetPropertyValue<UInt32>(17779136847148846233);
            }
            set
            {
                this.SetPropertyValue(17779136847148846233, value);
            }
        }

        [Column("competitor_popmaterial_shop_asset_guid")]
        [JsonProperty("competitor_popmaterial_shop_asset_guid")]
        public String competitor_popmaterial_shop_asset_guid
        {
            get
            {
                // Reads as String.Empty when unset, like the other text columns.
                return this.GetPropertyValue<String>(4310045352223561478) ?? String.Empty;
            }
            set
            {
                this.SetPropertyValue(4310045352223561478, value);
            }
        }

        [Column("competitor_popmaterial_shop_id")]
        [JsonProperty("competitor_popmaterial_shop_id")]
        public RowIdentifier competitor_popmaterial_shop_id
        {
            get
            {
                // AssignToShop compares this with the new shop's id to decide whether the
                // timestamps are reset.
                return this.GetPropertyValue<RowIdentifier>(12686723834787397502);
            }
            set
            {
                this.SetPropertyValue(12686723834787397502, value);
            }
        }

        [Column("competitor_popmaterial_time_delivery")]
        [JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
        [JsonProperty("competitor_popmaterial_time_delivery")]
        public UnixTimestamp competitor_popmaterial_time_delivery
        {
            get
            {
                return this.GetPropertyValue<UnixTimestamp>(2424655633471816505);
            }
            set
            {
                this.SetPropertyValue(2424655633471816505, value);
            }
        }

        [Column("competitor_popmaterial_time_pickup")]
        [JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
        [JsonProperty("competitor_popmaterial_time_pickup")]
        public UnixTimestamp competitor_popmaterial_time_pickup
        {
            get
            {
                return this.GetPropertyValue<UnixTimestamp>(13424875248297088157);
            }
            set
            {
                this.SetPropertyValue(13424875248297088157, value);
            }
        }

        [Column("competitor_popmaterial_title")]
        [JsonProperty("competitor_popmaterial_title")]
        public String competitor_popmaterial_title
        {
            get
            {
                return this.GetPropertyValue<String>(6404566700823729292) ?? String.Empty;
            }
            set
            {
                this.SetPropertyValue(6404566700823729292, value);
            }
        }

        [Column("competitor_popmaterial_type_competitor_popmaterial_id")]
        [JsonProperty("competitor_popmaterial_type_competitor_popmaterial_id")]
        public RowIdentifier competitor_popmaterial_type_competitor_popmaterial_id
        {
            get
            {
                // Link read by GetListTypeCompetitorPopmaterial, whose title becomes the display
                // name.
                return this.GetPropertyValue<RowIdentifier>(12058125535804557222);
            }
            set
            {
                this.SetPropertyValue(12058125535804557222, value);
            }
        }

        #endregion




        #region Relations

        public Division? GetDivision()
        {
            // Takes the linked competitor's division; if no competitor is found, or it has no
            // division, a new Division is built from the wrapper and server_id with Zero
            // identifiers and the CM name, so this method does not return null.
            return GetCompetitor()?.GetDivision() ?? new Division(_wrapper, server_id, RowIdentifier.Zero, Divisions.CM.ToString(), RowIdentifier.Zero);
        }

        #endregion




        #region Display texts

        protected override String _getDisplayNameLong()
        {
            // With a linked type its title is used; otherwise, e.g. for id 42, the result is the
            // translation of the key (trailing space included) followed by 42.
            return GetListTypeCompetitorPopmaterial()?.type_competitor_popmaterial_title ?? $"{"#competitor_popmaterial ".Translate()}{id}";
        }

        protected override String _getDisplayNameShort()
        {
            // Produces exactly the same text as the long form.
            return GetListTypeCompetitorPopmaterial()?.type_competitor_popmaterial_title ?? $"{"#competitor_popmaterial ".Translate()}{id}";
        }

        #endregion




        #region Assignment

        /// <summary>
        /// Links the row to a competitor and a shop; the competitor is set on every call, the shop
        /// only when it differs from the stored one.
        /// </summary>
        public void AssignToShop(ShopModel? shop, CompetitorModel? competitor)
        {
            // Runs before the null shop check, so a call with a null shop still updates or clears
            // the competitor; a null competitor stores RowIdentifier.Zero.
            this.competitor_popmaterial_competitor_id = competitor?.id ?? RowIdentifier.Zero;

            // A null shop leaves the shop link and timestamps untouched.
            if (shop == null) return;

            // Reassigning to the same shop keeps its original delivery time; e.g. stored shop 7
            // and shop 7 again returns here.
            if (this.competitor_popmaterial_shop_id == shop?.id) return;

            // From here on the shop is new, e.g. stored 7 and given 9: the link becomes 9,
            // delivery becomes now and pickup goes back to Epoch.
            this.competitor_popmaterial_shop_id = shop.id;
            this.competitor_popmaterial_time_delivery = UnixTimestamp.Now;
            this.competitor_popmaterial_time_pickup = UnixTimestamp.Epoch;
        }

        #endregion
    }
}
