/*
 * Maps one row of the "shop" table to an object. Every column property reads and writes a value in
 * the base Model store under a fixed PropertyNameHash key, and string getters turn a stored null
 * into an empty string. Hand-written members sit between the custom-code markers and add several
 * things: distance-to-location sorting and display, display names built from name and address,
 * debitor-number padding during Load, and recording of shop visits as user-activity and time
 * records. Cached and derived views below the generated columns expose the zip code as a number,
 * the coordinates as a location, a mapping-completeness check, and string or list forms of some
 * columns.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.DatabaseSchema;
using static ALVITIA.Events;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Logging;
using ALVITIA.Retail;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
using Newtonsoft.Json;

namespace ALVITIA.Models
{
    /// <summary>
    /// Persisted to the "shop" table. Each column property pairs a Column name with an identical
    /// JsonProperty name, and both accessors of a property use the same hash key, so a renamed or
    /// added column must keep all of these in step.
    /// </summary>
    [Table("shop")]
    public sealed class ShopModel : Model<ShopTable>
    {
        // ##CUSTOM_CODE_START

        [JsonIgnore]
        public string _shop_openinghours_old { get; set; } = "";

        /// <summary>
        /// Holds the distance in the unit returned by ToKilometers, written only by
        /// ComputeDistance. It stays 0 until that method runs, so sorting shops before computing
        /// distances puts them all at the same distance.
        /// </summary>
        public double _shop_distance_for_sort { get; set; }

        /// <summary>
        /// Holds the text made by ComputeDistance for display. It is null until that method has run
        /// for this shop.
        /// </summary>
        public string _shop_distance_formatted { get; set; }

        /// <summary>
        /// Measures from this shop's stored coordinates to the given location and writes both the
        /// numeric sort key and the display text, so callers should call this on each shop before
        /// sorting or showing a list.
        /// </summary>
        public void ComputeDistance(GeographicCoordinates location)
        {
            // Builds the coordinates fresh from the latitude and longitude columns on every call
            // instead of using the cached Location property, so edits to the coordinates are
            // picked up here.
            var shopLocation = GeographicCoordinates.FromDoubles(this.shop_geo_lat, this.shop_geo_lng);
            var dist = shopLocation.Distance(location).ToKilometers();
            _shop_distance_for_sort = dist;
            // The value picks one of three formats. Below 1 it is scaled by 1000 and truncated, so
            // 0.4567 becomes 456 and shows as "456 m". Below 10 it keeps up to two decimals, so
            // 3.14159 shows as "3.14 km". From 10 up it is rounded to a whole number, so 12.6
            // shows as "13 km". string.Format runs without a format provider, so the current
            // culture picks the decimal separator.
            _shop_distance_formatted = dist < 1
                ? string.Format("{0:0} m", (int)(dist * 1000))
                : dist < 10
                    ? string.Format("{0:0.##} km", dist)
                    : string.Format("{0:0} km", dist);
        }

        /// <summary>
        /// Joins name, street, zip and city as "name, street, zip city". Empty columns still leave
        /// their separators in place, because the getters return empty strings rather than null.
        /// </summary>
        protected override string _getDisplayNameLong()
        {
            return this.shop_name + ", " + this.shop_addr_street + ", " + this.shop_addr_zip + " " + this.shop_addr_city;
        }

        /// <summary>
        /// Builds exactly the same text as the long display name, so a change to one format does
        /// not carry over to the other.
        /// </summary>
        protected override string _getDisplayNameShort()
        {
            return this.shop_name + ", " + this.shop_addr_street + ", " + this.shop_addr_zip + " " + this.shop_addr_city;
        }

        /// <summary>
        /// Pads the debitor number in shop_ext_id1 to a fixed minimum width before the base load
        /// runs.
        /// </summary>
        public override void Load()
        {
            var server = this.GetServer();
            // The width is 6 when the server's ProjectName equals that one literal and 5 for every
            // other project.
            var maxDigits = server.ProjectName == "tallerel" ? 6 : 5;

            // Pad debitor number with leading zeros
            var debitorNumber = this.shop_ext_id1;
            while (debitorNumber.Length < maxDigits) debitorNumber = "0" + debitorNumber;
            // With a width of 5, "123" becomes "00123" and an empty value becomes "00000". A value
            // already at or above the width is left unchanged and never truncated.
            this.shop_ext_id1 = debitorNumber;

            // Called only after the padded value has been written back through the property
            // setter.
            base.Load();
        }
        /// <summary>
        /// Records a shop visit in up to two places: a user-activity record, and then, if time
        /// tracking is enabled in settings, a time record. The caller's action edits the JsonShop
        /// payload of each record and can therefore run twice on different payloads, so it must not
        /// rely on running once.
        /// </summary>
        public async Task AddUserActivityAsync(IWindowContext window_context, Action<TimeRecordModel.JsonShop> action)
        {
            // Add user activity for Open Shop
            try
            {
                // The activity service returns null when no record is made, and the method then
                // skips the action and the save for this part.
                var userActivity = this.Wrapper.Get<AppUserActivityService>().CreateRecordForShop(this);
                if (userActivity != null)
                {
                    // The payload is read out, changed by the action, and set back before saving.
                    // Changes made by the action reach the record only through this SetJsonShop
                    // call.
                    var jsonShop = userActivity.GetJsonShop();
                    action(jsonShop);
                    userActivity.SetJsonShop(jsonShop);
                    await userActivity.SaveAsync();
                }
            }
            catch (Exception exception)
            {
                // An exception in the activity part is logged and swallowed, so it never stops the
                // time-record part below.
                Log.Error(exception);
            }

            // The activity record above is written whatever this setting holds. Only the time
            // record depends on TimeIsTimeEnabled.
            if (!this._wrapper.Settings().Get(FrameworkSettings.TimeIsTimeEnabled)) {
                Log.Warning("cannot create a time record with type SHOP because the user isn't a time user.");
                return;
            }

            try
            {
                // window_context is used only here, to create the time record. The activity record
                // above is made without it.
                var timeRecord = this.Wrapper.Get<TimeRecordService>().CreateRecordForShop(window_context, this);
                if (timeRecord != null)
                {
                    var jsonShop = timeRecord.GetJsonShop();
                    action(jsonShop);
                    timeRecord.SetJsonShop(jsonShop);
                    await timeRecord.SaveAsync();
                }
            }
            catch (Exception exception)
            {
                // As above, failures are logged and not rethrown, so the returned task completes
                // normally even when neither record was saved.
                Log.Error(exception);
            }
        }

        // ##CUSTOM_CODE_END

        private int _zipAsInteger;
        /// <summary>
        /// Cache for the Location property, filled on the first read that finds it not set.
        /// </summary>
        private GeographicCoordinates _location;

        /// <summary>
        /// Creates a model from caller-supplied parameters. This is the only public way to
        /// construct one.
        /// </summary>
        public ShopModel(ModelParameters parameters) : base(parameters)
        {
        }

        /// <summary>
        /// Creates an instance in Default mode with no server or row identity filled in. Because it
        /// is private, it is reachable only from inside the class or through reflection.
        /// </summary>
        private ShopModel() : base(new ModelParameters { Mode = ModelCreationMode.Default })
        {
        }

        /// <summary>
        /// Json.NET uses this constructor and passes it the server_id and id from the JSON, so the
        /// base is built in Deserialization mode with the row's identity before the column
        /// properties are filled.
        /// </summary>
        [JsonConstructor]
        private ShopModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id)
            : base(new ModelParameters { Mode = ModelCreationMode.Deserialization, server_id = server_id, id = id })
        {
        }

        /// <summary>
        /// Resolves the country row referenced by shop_addr_country_id and returns the first
        /// related match. It returns null when GetRelated yields null or an empty set.
        /// </summary>
        public ListCountryModel GetListCountry()
        {
            var related = GetRelated<ListCountryModel>(shop_addr_country_id);
            return related?.FirstOrDefault();
        }

        [Column("shop_account")]
        [JsonProperty("shop_account")]
        public string shop_account
        {
            get => GetPropertyValue<string>((PropertyNameHash)1768742978856667334L) ?? string.Empty;
            set => SetPropertyValue<string>((PropertyNameHash)1768742978856667334L, value);
        }

        [Column("shop_account_id")]
        [JsonProperty("shop_account_id")]
        [Indexed]
        public RowIdentifier shop_account_id
        {
            // Each accessor casts the same hex-free numeric literal to PropertyNameHash. Negative
            // literals are wrapped in unchecked, and the getter and setter of one property must
            // always use the same value.
            get => GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-3833220266609832668L)));
            set => SetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-3833220266609832668L)), value);
        }

        [Column("shop_addr_city")]
        [JsonProperty("shop_addr_city")]
        [Indexed]
        public string shop_addr_city
        {
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-4193171833509091879L))) ?? string.Empty;
            set => SetPropertyValue<string>(unchecked((PropertyNameHash)(-4193171833509091879L)), value);
        }

        [Column("shop_addr_city_ascii")]
        [JsonProperty("shop_addr_city_ascii")]
        public string shop_addr_city_ascii
        {
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-9204056397757644457L))) ?? string.Empty;
            set => SetPropertyValue<string>(unchecked((PropertyNameHash)(-9204056397757644457L)), value);
        }

        /// <summary>
        /// Foreign key used by GetListCountry to find the related country row.
        /// </summary>
        [Column("shop_addr_country_id")]
        [JsonProperty("shop_addr_country_id")]
        public RowIdentifier shop_addr_country_id
        {
            get => GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-5408114670268361580L)));
            set => SetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-5408114670268361580L)), value);
        }

        [Column("shop_addr_street")]
        [JsonProperty("shop_addr_street")]
        public string shop_addr_street
        {
            get => GetPropertyValue<string>((PropertyNameHash)4863011569693725426L) ?? string.Empty;
            set => SetPropertyValue<string>((PropertyNameHash)4863011569693725426L, value);
        }

        [Column("shop_addr_street_ascii")]
        [JsonProperty("shop_addr_street_ascii")]
        public string shop_addr_street_ascii
        {
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-4046668543338135831L))) ?? string.Empty;
            set => SetPropertyValue<string>(unchecked((PropertyNameHash)(-4046668543338135831L)), value);
        }

        [Column("shop_addr_street2")]
        [JsonProperty("shop_addr_street2")]
        public string shop_addr_street2
        {
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-3563850529950157377L))) ?? string.Empty;
            set => SetPropertyValue<string>(unchecked((PropertyNameHash)(-3563850529950157377L)), value);
        }

        [Column("shop_addr_street2_ascii")]
        [JsonProperty("shop_addr_street2_ascii")]
        public string shop_addr_street2_ascii
        {
            get => GetPropertyValue<string>((PropertyNameHash)2789039264495198372L) ?? string.Empty;
            set => SetPropertyValue<string>((PropertyNameHash)2789039264495198372L, value);
        }

        [Column("shop_addr_zip")]
        [JsonProperty("shop_addr_zip")]
        [Indexed]
        public string shop_addr_zip
        {
            // Source text for ZipAsInteger. That property caches its parsed result, so a change
            // here does not reach it once a nonzero value is cached.
            get => GetPropertyValue<string>((PropertyNameHash)5161588578924247555L) ?? string.Empty;
            set => SetPropertyValue<string>((PropertyNameHash)5161588578924247555L, value);
        }

        [Column("shop_asset_guid")]
        [JsonProperty("shop_asset_guid")]
        public string shop_asset_guid
        {
            get => GetPropertyValue<string>((PropertyNameHash)2888430206246334596L) ?? string.Empty;
            set => SetPropertyValue<string>((PropertyNameHash)2888430206246334596L, value);
        }

        [Column("shop_channel")]
        [JsonProperty("shop_channel")]
        public string shop_channel
        {
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-2378080620152795948L))) ?? string.Empty;
            set => SetPropertyValue<string>(unchecked((PropertyNameHash)(-2378080620152795948L)), value);
        }

        [Column("shop_channel_cluster")]
        [JsonProperty("shop_channel_cluster")]
        public string shop_channel_cluster
        {
            get => GetPropertyValue<string>((PropertyNameHash)4037095025775310459L) ?? string.Empty;
            set => SetPropertyValue<string>((PropertyNameHash)4037095025775310459L, value);
        }

        [Column("shop_criteria")]
        [JsonProperty("shop_criteria")]
        public string shop_criteria
        {
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-7467855744293892346L))) ?? string.Empty;
            set => SetPropertyValue<string>(unchecked((PropertyNameHash)(-7467855744293892346L)), value);
        }

        [Column("shop_criteria_hard")]
        [JsonProperty("shop_criteria_hard")]
        public string shop_criteria_hard
        {
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-9037861718932300401L))) ?? string.Empty;
            set => SetPropertyValue<string>(unchecked((PropertyNameHash)(-9037861718932300401L)), value);
        }

        [Column("shop_criteria_soft")]
        [JsonProperty("shop_criteria_soft")]
        public string shop_criteria_soft
        {
            get => GetPropertyValue<string>((PropertyNameHash)7091118072919623399L) ?? string.Empty;
            set => SetPropertyValue<string>((PropertyNameHash)7091118072919623399L, value);
        }

        [Column("shop_delivery_comment")]
        [JsonProperty("shop_delivery_comment")]
        public string shop_delivery_comment
        {
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-4686162667658198567L))) ?? string.Empty;
            set => SetPropertyValue<string>(unchecked((PropertyNameHash)(-4686162667658198567L)), value);
        }

        [Column("shop_detail_channel")]
        [JsonProperty("shop_detail_channel")]
        public string shop_detail_channel
        {
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-2441048024975404513L))) ?? string.Empty;
            set => SetPropertyValue<string>(unchecked((PropertyNameHash)(-2441048024975404513L)), value);
        }

        [Column("shop_dialogfeld_grade")]
        [JsonProperty("shop_dialogfeld_grade")]
        [JsonConverter(typeof(IntConverter))]
        public int shop_dialogfeld_grade
        {
            get => GetPropertyValue<int>(unchecked((PropertyNameHash)(-6414458385119315268L)));
            set => SetPropertyValue<int>(unchecked((PropertyNameHash)(-6414458385119315268L)), value);
        }

        [Column("shop_email")]
        [JsonProperty("shop_email")]
        public string shop_email
        {
            get => GetPropertyValue<string>((PropertyNameHash)2393783289436810494L) ?? string.Empty;
            set => SetPropertyValue<string>((PropertyNameHash)2393783289436810494L, value);
        }

        [Column("shop_employee")]
        [JsonProperty("shop_employee")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint shop_employee
        {
            get => GetPropertyValue<uint>((PropertyNameHash)7477003368353014328L);
            set => SetPropertyValue<uint>((PropertyNameHash)7477003368353014328L, value);
        }

        [Column("shop_ext_id1")]
        [JsonProperty("shop_ext_id1")]
        [Indexed]
        public string shop_ext_id1
        {
            // Left-padded with zeros by Load before the base load runs, so values read after
            // loading may have more characters than the stored ones.
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-4744723475876941829L))) ?? string.Empty;
            set => SetPropertyValue<string>(unchecked((PropertyNameHash)(-4744723475876941829L)), value);
        }

        [Column("shop_ext_id2")]
        [JsonProperty("shop_ext_id2")]
        [Indexed]
        public string shop_ext_id2
        {
            get => GetPropertyValue<string>((PropertyNameHash)8923317317919392843L) ?? string.Empty;
            set => SetPropertyValue<string>((PropertyNameHash)8923317317919392843L, value);
        }

        [Column("shop_ext_id3")]
        [JsonProperty("shop_ext_id3")]
        public string shop_ext_id3
        {
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-3457927255546237825L))) ?? string.Empty;
            set => SetPropertyValue<string>(unchecked((PropertyNameHash)(-3457927255546237825L)), value);
        }

        [Column("shop_fax")]
        [JsonProperty("shop_fax")]
        public string shop_fax
        {
            get => GetPropertyValue<string>((PropertyNameHash)894628409209116979L) ?? string.Empty;
            set => SetPropertyValue<string>((PropertyNameHash)894628409209116979L, value);
        }

        [Column("shop_floor_level_max")]
        [JsonProperty("shop_floor_level_max")]
        [JsonConverter(typeof(IntConverter))]
        public int shop_floor_level_max
        {
            // Also exposed as text through _shop_floor_level_max.
            get => GetPropertyValue<int>((PropertyNameHash)6566239767992016232L);
            set => SetPropertyValue<int>((PropertyNameHash)6566239767992016232L, value);
        }

        [Column("shop_floor_level_min")]
        [JsonProperty("shop_floor_level_min")]
        [JsonConverter(typeof(IntConverter))]
        public int shop_floor_level_min
        {
            // Also exposed as text through _shop_floor_level_min.
            get => GetPropertyValue<int>(unchecked((PropertyNameHash)(-4162733284074677045L)));
            set => SetPropertyValue<int>(unchecked((PropertyNameHash)(-4162733284074677045L)), value);
        }

        [Column("shop_floorsalesmen_hhp")]
        [JsonProperty("shop_floorsalesmen_hhp")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint shop_floorsalesmen_hhp
        {
            get => GetPropertyValue<uint>(unchecked((PropertyNameHash)(-8057086366614619591L)));
            set => SetPropertyValue<uint>(unchecked((PropertyNameHash)(-8057086366614619591L)), value);
        }

        [Column("shop_geo_lat")]
        [JsonProperty("shop_geo_lat")]
        [Indexed]
        [JsonConverter(typeof(DoubleConverter))]
        public double shop_geo_lat
        {
            // Read together with shop_geo_lng by ComputeDistance on every call, and by Location
            // only until Location has cached a value.
            get => GetPropertyValue<double>((PropertyNameHash)4889350912500384268L);
            set => SetPropertyValue<double>((PropertyNameHash)4889350912500384268L, value);
        }

        [Column("shop_geo_lng")]
        [JsonProperty("shop_geo_lng")]
        [Indexed]
        [JsonConverter(typeof(DoubleConverter))]
        public double shop_geo_lng
        {
            // Longitude partner of shop_geo_lat. Both are passed to
            // GeographicCoordinates.FromDoubles in latitude-then-longitude order.
            get => GetPropertyValue<double>((PropertyNameHash)4679941766052049382L);
            set => SetPropertyValue<double>((PropertyNameHash)4679941766052049382L, value);
        }

        [Column("shop_has_division")]
        [JsonProperty("shop_has_division")]
        public string shop_has_division
        {
            // Stored as a comma-separated list of row identifiers that _shop_has_division parses
            // and writes.
            get => GetPropertyValue<string>((PropertyNameHash)4787511373179560405L) ?? string.Empty;
            set => SetPropertyValue<string>((PropertyNameHash)4787511373179560405L, value);
        }

        [Column("shop_is_syvonex")]
        [JsonProperty("shop_is_syvonex")]
        [Indexed]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint shop_is_syvonex
        {
            get => GetPropertyValue<uint>(unchecked((PropertyNameHash)(-1509347655452987372L)));
            set => SetPropertyValue<uint>(unchecked((PropertyNameHash)(-1509347655452987372L)), value);
        }

        [Column("shop_is_sis")]
        [JsonProperty("shop_is_sis")]
        [JsonConverter(typeof(IntConverter))]
        public int shop_is_sis
        {
            get => GetPropertyValue<int>((PropertyNameHash)292891756657087372L);
            set => SetPropertyValue<int>((PropertyNameHash)292891756657087372L, value);
        }

        [Column("shop_mapping_citycluster")]
        [JsonProperty("shop_mapping_citycluster")]
        public string shop_mapping_citycluster
        {
            // One of the four mapping text columns that IsMappingCompleted requires to be
            // non-empty.
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-2675058583468951363L))) ?? string.Empty;
            set => SetPropertyValue<string>(unchecked((PropertyNameHash)(-2675058583468951363L)), value);
        }

        [Column("shop_mapping_comment")]
        [JsonProperty("shop_mapping_comment")]
        public string shop_mapping_comment
        {
            get => GetPropertyValue<string>((PropertyNameHash)4395641807509003072L) ?? string.Empty;
            set => SetPropertyValue<string>((PropertyNameHash)4395641807509003072L, value);
        }

        [Column("shop_mapping_inhouseshare")]
        [JsonProperty("shop_mapping_inhouseshare")]
        public string shop_mapping_inhouseshare
        {
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-7327114014316097117L))) ?? string.Empty;
            set => SetPropertyValue<string>(unchecked((PropertyNameHash)(-7327114014316097117L)), value);
        }

        [Column("shop_mapping_location")]
        [JsonProperty("shop_mapping_location")]
        public string shop_mapping_location
        {
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-6456694212621365895L))) ?? string.Empty;
            set => SetPropertyValue<string>(unchecked((PropertyNameHash)(-6456694212621365895L)), value);
        }

        [Column("shop_mapping_sales")]
        [JsonProperty("shop_mapping_sales")]
        public string shop_mapping_sales
        {
            get => GetPropertyValue<string>((PropertyNameHash)8639681479240988854L) ?? string.Empty;
            set => SetPropertyValue<string>((PropertyNameHash)8639681479240988854L, value);
        }

        [Column("shop_mapping_shareofshelf")]
        [JsonProperty("shop_mapping_shareofshelf")]
        public string shop_mapping_shareofshelf
        {
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-1970141684509324707L))) ?? string.Empty;
            set => SetPropertyValue<string>(unchecked((PropertyNameHash)(-1970141684509324707L)), value);
        }

        [Column("shop_mapping_shopsize")]
        [JsonProperty("shop_mapping_shopsize")]
        public string shop_mapping_shopsize
        {
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-4904302347432869971L))) ?? string.Empty;
            set => SetPropertyValue<string>(unchecked((PropertyNameHash)(-4904302347432869971L)), value);
        }

        [Column("shop_name")]
        [JsonProperty("shop_name")]
        [Indexed]
        public string shop_name
        {
            // First part of both display names.
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-8540269059137243269L))) ?? string.Empty;
            set => SetPropertyValue<string>(unchecked((PropertyNameHash)(-8540269059137243269L)), value);
        }

        [Column("shop_name_ascii")]
        [JsonProperty("shop_name_ascii")]
        public string shop_name_ascii
        {
            get => GetPropertyValue<string>((PropertyNameHash)4536713285043325210L) ?? string.Empty;
            set => SetPropertyValue<string>((PropertyNameHash)4536713285043325210L, value);
        }

        [Column("shop_name_more")]
        [JsonProperty("shop_name_more")]
        public string shop_name_more
        {
            get => GetPropertyValue<string>((PropertyNameHash)8298204229077388511L) ?? string.Empty;
            set => SetPropertyValue<string>((PropertyNameHash)8298204229077388511L, value);
        }

        [Column("shop_name_more_ascii")]
        [JsonProperty("shop_name_more_ascii")]
        public string shop_name_more_ascii
        {
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-7893123371800447116L))) ?? string.Empty;
            set => SetPropertyValue<string>(unchecked((PropertyNameHash)(-7893123371800447116L)), value);
        }

        [Column("shop_name_short")]
        [JsonProperty("shop_name_short")]
        public string shop_name_short
        {
            get => GetPropertyValue<string>((PropertyNameHash)936096736377697717L) ?? string.Empty;
            set => SetPropertyValue<string>((PropertyNameHash)936096736377697717L, value);
        }

        [Column("shop_opening_year")]
        [JsonProperty("shop_opening_year")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint shop_opening_year
        {
            // IsMappingCompleted requires this to be above 0.
            get => GetPropertyValue<uint>((PropertyNameHash)8595398695357881624L);
            set => SetPropertyValue<uint>((PropertyNameHash)8595398695357881624L, value);
        }

        [Column("shop_openinghours")]
        [JsonProperty("shop_openinghours")]
        public string shop_openinghours
        {
            get => GetPropertyValue<string>((PropertyNameHash)5037899864355251882L) ?? string.Empty;
            set => SetPropertyValue<string>((PropertyNameHash)5037899864355251882L, value);
        }

        [Column("shop_openinghours_bitmask_hex")]
        [JsonProperty("shop_openinghours_bitmask_hex")]
        public string shop_openinghours_bitmask_hex
        {
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-2208950945420680839L))) ?? string.Empty;
            set => SetPropertyValue<string>(unchecked((PropertyNameHash)(-2208950945420680839L)), value);
        }

        [Column("shop_paceline_id")]
        [JsonProperty("shop_paceline_id")]
        [Indexed]
        public string shop_paceline_id
        {
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-3534820245086449739L))) ?? string.Empty;
            set => SetPropertyValue<string>(unchecked((PropertyNameHash)(-3534820245086449739L)), value);
        }

        [Column("shop_param1")]
        [JsonProperty("shop_param1")]
        public string shop_param1
        {
            get => GetPropertyValue<string>((PropertyNameHash)937889619925459943L) ?? string.Empty;
            set => SetPropertyValue<string>((PropertyNameHash)937889619925459943L, value);
        }

        [Column("shop_param2")]
        [JsonProperty("shop_param2")]
        public string shop_param2
        {
            get => GetPropertyValue<string>((PropertyNameHash)3383712879489702585L) ?? string.Empty;
            set => SetPropertyValue<string>((PropertyNameHash)3383712879489702585L, value);
        }

        [Column("shop_param3")]
        [JsonProperty("shop_param3")]
        public string shop_param3
        {
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-5235120922558723709L))) ?? string.Empty;
            set => SetPropertyValue<string>(unchecked((PropertyNameHash)(-5235120922558723709L)), value);
        }

        [Column("shop_param4")]
        [JsonProperty("shop_param4")]
        public string shop_param4
        {
            get => GetPropertyValue<string>((PropertyNameHash)4645054651571629146L) ?? string.Empty;
            set => SetPropertyValue<string>((PropertyNameHash)4645054651571629146L, value);
        }

        [Column("shop_phone")]
        [JsonProperty("shop_phone")]
        public string shop_phone
        {
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-5293531403267523092L))) ?? string.Empty;
            set => SetPropertyValue<string>(unchecked((PropertyNameHash)(-5293531403267523092L)), value);
        }

        [Column("shop_prio")]
        [JsonProperty("shop_prio")]
        [JsonConverter(typeof(IntConverter))]
        public int shop_prio
        {
            get => GetPropertyValue<int>((PropertyNameHash)2508518850015854774L);
            set => SetPropertyValue<int>((PropertyNameHash)2508518850015854774L, value);
        }

        [Column("shop_prio_effective")]
        [JsonProperty("shop_prio_effective")]
        [JsonConverter(typeof(IntConverter))]
        public int shop_prio_effective
        {
            get => GetPropertyValue<int>(unchecked((PropertyNameHash)(-5317695862566483728L)));
            set => SetPropertyValue<int>(unchecked((PropertyNameHash)(-5317695862566483728L)), value);
        }

        [Column("shop_shop_asset_is_prohibited")]
        [JsonProperty("shop_shop_asset_is_prohibited")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint shop_shop_asset_is_prohibited
        {
            get => GetPropertyValue<uint>(unchecked((PropertyNameHash)(-8662217193165270184L)));
            set => SetPropertyValue<uint>(unchecked((PropertyNameHash)(-8662217193165270184L)), value);
        }

        [Column("shop_size_av")]
        [JsonProperty("shop_size_av")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint shop_size_av
        {
            get => GetPropertyValue<uint>(unchecked((PropertyNameHash)(-3623245273005503120L)));
            set => SetPropertyValue<uint>(unchecked((PropertyNameHash)(-3623245273005503120L)), value);
        }

        [Column("shop_size_hhp")]
        [JsonProperty("shop_size_hhp")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint shop_size_hhp
        {
            get => GetPropertyValue<uint>((PropertyNameHash)8266133292726998756L);
            set => SetPropertyValue<uint>((PropertyNameHash)8266133292726998756L, value);
        }

        [Column("shop_size_total")]
        [JsonProperty("shop_size_total")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint shop_size_total
        {
            // IsMappingCompleted requires this to be above 0.
            get => GetPropertyValue<uint>(unchecked((PropertyNameHash)(-8786824539200708199L)));
            set => SetPropertyValue<uint>(unchecked((PropertyNameHash)(-8786824539200708199L)), value);
        }

        [Column("shop_status")]
        [JsonProperty("shop_status")]
        public string shop_status
        {
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-3034473989905248118L))) ?? string.Empty;
            set => SetPropertyValue<string>(unchecked((PropertyNameHash)(-3034473989905248118L)), value);
        }

        [Column("shop_type")]
        [JsonProperty("shop_type")]
        public string shop_type
        {
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-286528229793049626L))) ?? string.Empty;
            set => SetPropertyValue<string>(unchecked((PropertyNameHash)(-286528229793049626L)), value);
        }

        [Column("shop_wlan")]
        [JsonProperty("shop_wlan")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint shop_wlan
        {
            get => GetPropertyValue<uint>(unchecked((PropertyNameHash)(-7651603179654876840L)));
            set => SetPropertyValue<uint>(unchecked((PropertyNameHash)(-7651603179654876840L)), value);
        }

        [Column("shop_wlan_password")]
        [JsonProperty("shop_wlan_password")]
        public string shop_wlan_password
        {
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-6652292661676483844L))) ?? string.Empty;
            set => SetPropertyValue<string>(unchecked((PropertyNameHash)(-6652292661676483844L)), value);
        }

        [Column("shop_wlan_ssid")]
        [JsonProperty("shop_wlan_ssid")]
        public string shop_wlan_ssid
        {
            get => GetPropertyValue<string>((PropertyNameHash)7082163532398559754L) ?? string.Empty;
            set => SetPropertyValue<string>((PropertyNameHash)7082163532398559754L, value);
        }

        [Column("shop_www")]
        [JsonProperty("shop_www")]
        public string shop_www
        {
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-687109045951075746L))) ?? string.Empty;
            set => SetPropertyValue<string>(unchecked((PropertyNameHash)(-687109045951075746L)), value);
        }

        /// <summary>
        /// Parses shop_addr_zip with NumericExtensions.ToInteger, passing 0 as the second argument,
        /// and caches the result.
        /// </summary>
        public int ZipAsInteger
        {
            get
            {
                // 0 doubles as the "not yet computed" marker, so a zip that yields 0 is parsed
                // again on every read instead of being cached.
                if (_zipAsInteger == 0)
                {
                    // The cache is not reset by the shop_addr_zip setter. After the first nonzero
                    // result, later zip edits on this instance are not reflected here.
                    _zipAsInteger = NumericExtensions.ToInteger(shop_addr_zip, 0);
                }
                return _zipAsInteger;
            }
        }

        /// <summary>
        /// Lazily builds coordinates from the latitude and longitude columns and keeps them for
        /// later reads.
        /// </summary>
        public GeographicCoordinates Location
        {
            get
            {
                // Built only when IsNotNull reports the cache as unset. After that, later changes
                // to shop_geo_lat or shop_geo_lng do not reach this property, unlike
                // ComputeDistance.
                if (!_location.IsNotNull())
                {
                    _location = GeographicCoordinates.FromDoubles(shop_geo_lat, shop_geo_lng);
                }
                return _location;
            }
        }

        /// <summary>
        /// Kept out of JSON because it is derived entirely from other columns.
        /// </summary>
        [JsonIgnore]
        public bool IsMappingCompleted
        {
            get
            {
                // True only when all seven checks pass: four mapping texts are non-empty, and
                // opening year, total size and grade are positive. A negative grade counts as
                // incomplete, just like 0.
                return !string.IsNullOrEmpty(shop_mapping_citycluster)
                    && !string.IsNullOrEmpty(shop_mapping_location)
                    && shop_opening_year > 0
                    && shop_size_total > 0
                    && !string.IsNullOrEmpty(shop_mapping_shareofshelf)
                    && !string.IsNullOrEmpty(shop_mapping_inhouseshare)
                    && shop_dialogfeld_grade > 0;
            }
        }

        /// <summary>
        /// Text view of shop_floor_level_min, excluded from JSON. It formats the integer on read
        /// and converts text back with NumericExtensions.ToInteger, passing 0 as the second
        /// argument, on write.
        /// </summary>
        [JsonIgnore]
        public string _shop_floor_level_min
        {
            get => shop_floor_level_min.ToString();
            set => shop_floor_level_min = NumericExtensions.ToInteger(value, 0);
        }

        /// <summary>
        /// Text view of shop_floor_level_max with the same read and write conversion as the
        /// minimum.
        /// </summary>
        [JsonIgnore]
        public string _shop_floor_level_max
        {
            get => shop_floor_level_max.ToString();
            set => shop_floor_level_max = NumericExtensions.ToInteger(value, 0);
        }

        /// <summary>
        /// List view of shop_has_division, rebuilt on every read and never cached.
        /// </summary>
        [JsonIgnore]
        public ImmutableArray<RowIdentifier> _shop_has_division
        {
            get
            {
                // The text is split on commas and empty pieces are dropped before each piece is
                // parsed with ToLong, passing 0L as the second argument. For example, "12,,7"
                // yields the two identifiers 12 and 7.
                return (shop_has_division ?? "")
                    .Split(',')
                    .Where(s => !string.IsNullOrEmpty(s))
                    .Select(s => (RowIdentifier)NumericExtensions.ToLong(s, 0L))
                    .ToImmutableArray();
            }
            set
            {
                // Writes the identifiers back as longs joined with ",", so the identifiers 12 and
                // 7 are stored as "12,7" and read back unchanged.
                shop_has_division = StandardCollectionExtensions.Join(value.Select(i => (long)i), ",");
            }
        }
    }
}
