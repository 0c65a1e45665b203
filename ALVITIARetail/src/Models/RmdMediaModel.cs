/*
 * Represents one row of the rmd_media table as a model object, with each column exposed as a typed
 * property kept in the base Model's property store under a fixed hash key. Attributes tie each
 * property to its column name and JSON field name. The JSON constructor rebuilds an instance from
 * its server and row identifiers in FromJson mode. The Get methods turn stored identifier columns
 * into related model objects through GetRelated.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using JsonConverters = ALVITIA.Standard.JsonConverters;
using Newtonsoft.Json;
using System.Linq;

namespace ALVITIA.Models {
    [Table("rmd_media")]
    public sealed class RmdMediaModel : Model<RmdMediaTable> {
        /// <summary>
        /// Passes the caller's parameters to the base unchanged, so the caller chooses the creation
        /// mode and identifiers.
        /// </summary>
        public RmdMediaModel(ModelParameters parameters) : base(parameters) {}

        /// <summary>
        /// Builds an instance in Normal mode with no server or row identifier set.
        /// </summary>
        private RmdMediaModel() : base(new ModelParameters { Mode = ModelCreationMode.Normal }) {}

        /// <summary>
        /// Newtonsoft selects this constructor because of the attribute and fills server_id and id
        /// from the JSON fields with those names. Other JSON fields are then assigned through the
        /// property setters.
        /// </summary>
        [JsonConstructor]
        private RmdMediaModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id)
                : base(new ModelParameters {
                    Mode = ModelCreationMode.FromJson,
                    server_id = server_id,
                    id = id
                }) {}

        [Column("postool_id")]
        [JsonProperty("postool_id")]
        [Indexed]
        public RowIdentifier postool_id {
            // The getter and setter must pass the same hash, because the key, not the property
            // name, selects the slot in the base store. If only one of them changed, reads and
            // writes would use different slots.
            get => GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-8230990462477713809)));
            set => SetPropertyValue(unchecked((PropertyNameHash)(-8230990462477713809)), value);
        }

        [Column("rmd_media_rmd_graphic_id")]
        [JsonProperty("rmd_media_rmd_graphic_id")]
        [Indexed]
        public RowIdentifier rmd_media_rmd_graphic_id {
            get => GetPropertyValue<RowIdentifier>((PropertyNameHash)5209456536183551400);
            set => SetPropertyValue((PropertyNameHash)5209456536183551400, value);
        }

        [Column("rmd_media_rmd_job_id")]
        [JsonProperty("rmd_media_rmd_job_id")]
        [Indexed]
        public RowIdentifier rmd_media_rmd_job_id {
            get => GetPropertyValue<RowIdentifier>((PropertyNameHash)8977884182630228442);
            set => SetPropertyValue((PropertyNameHash)8977884182630228442, value);
        }

        [Column("rmd_media_rmd_job_item_id")]
        [JsonProperty("rmd_media_rmd_job_item_id")]
        [Indexed]
        public RowIdentifier rmd_media_rmd_job_item_id {
            get => GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-6865530297584955960)));
            set => SetPropertyValue(unchecked((PropertyNameHash)(-6865530297584955960)), value);
        }

        [Column("rmd_media_rmd_space_id")]
        [JsonProperty("rmd_media_rmd_space_id")]
        [Indexed]
        public RowIdentifier rmd_media_rmd_space_id {
            get => GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-4457536742581738848)));
            set => SetPropertyValue(unchecked((PropertyNameHash)(-4457536742581738848)), value);
        }

        [Column("rmd_media_shop_id")]
        [JsonProperty("rmd_media_shop_id")]
        [Indexed]
        public RowIdentifier rmd_media_shop_id {
            get => GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-8480977077407590594)));
            set => SetPropertyValue(unchecked((PropertyNameHash)(-8480977077407590594)), value);
        }

        [Column("rmd_media_status")]
        [JsonProperty("rmd_media_status")]
        public string rmd_media_status {
            // A stored null reads back as string.Empty. The setter stores whatever it is given, so
            // setting null and then reading yields "".
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-1341869888982034887))) ?? string.Empty;
            set => SetPropertyValue(unchecked((PropertyNameHash)(-1341869888982034887)), value);
        }

        /// <summary>
        /// In JSON, both time columns go through UnixTimestampWrittenOutConverter, while the table
        /// maps them as UnixTimestamp.
        /// </summary>
        [Column("rmd_media_time_delivery")]
        [JsonProperty("rmd_media_time_delivery")]
        [JsonConverter(typeof(JsonConverters.UnixTimestampWrittenOutConverter))]
        public UnixTimestamp rmd_media_time_delivery {
            get => GetPropertyValue<UnixTimestamp>(unchecked((PropertyNameHash)(-5923202207113928689)));
            set => SetPropertyValue(unchecked((PropertyNameHash)(-5923202207113928689)), value);
        }

        [Column("rmd_media_time_pickup")]
        [JsonProperty("rmd_media_time_pickup")]
        [JsonConverter(typeof(JsonConverters.UnixTimestampWrittenOutConverter))]
        public UnixTimestamp rmd_media_time_pickup {
            get => GetPropertyValue<UnixTimestamp>((PropertyNameHash)6064928058138364621);
            set => SetPropertyValue((PropertyNameHash)6064928058138364621, value);
        }

        /// <summary>
        /// Unlike the six identifier columns above, this one carries no [Indexed] attribute.
        /// </summary>
        [Column("rmd_media_user_id")]
        [JsonProperty("rmd_media_user_id")]
        public RowIdentifier rmd_media_user_id {
            get => GetPropertyValue<RowIdentifier>((PropertyNameHash)3443767075609965371);
            set => SetPropertyValue((PropertyNameHash)3443767075609965371, value);
        }

        /// <summary>
        /// Both a null result and an empty result from GetRelated give null here. If several models
        /// match postool_id, only the first is returned.
        /// </summary>
        public PostoolModel GetPostool()
        {
            var mappings = GetRelated<PostoolModel>(postool_id);
            if (mappings == null) { return null; }

            return mappings.FirstOrDefault();
        }

        public RmdGraphicModel GetRmdGraphic()
        {
            var mappings = GetRelated<RmdGraphicModel>(rmd_media_rmd_graphic_id);
            if (mappings == null) { return null; }

            return mappings.FirstOrDefault();
        }

        /// <summary>
        /// Follows the same null-or-first pattern, keyed by rmd_media_user_id.
        /// </summary>
        public UserModel GetUser()
        {
            var mappings = GetRelated<UserModel>(rmd_media_user_id);
            if (mappings == null) { return null; }

            return mappings.FirstOrDefault();
        }

        public RmdSpaceModel GetRmdSpace()
        {
            var mappings = GetRelated<RmdSpaceModel>(rmd_media_rmd_space_id);
            if (mappings == null) { return null; }

            return mappings.FirstOrDefault();
        }

        /// <summary>
        /// Returns null when rmd_media_shop_id matches nothing; otherwise it returns the first
        /// ShopModel found.
        /// </summary>
        public ShopModel GetShop()
        {
            var mappings = GetRelated<ShopModel>(rmd_media_shop_id);
            if (mappings == null) { return null; }

            return mappings.FirstOrDefault();
        }

    }
}
