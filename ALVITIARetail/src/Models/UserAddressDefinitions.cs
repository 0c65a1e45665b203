/*
 * Defines UserAddressModel for rows of the user_address table, together with the matching
 * UserAddressTable column list. Stored columns are read and written through GetPropertyValue and
 * SetPropertyValue keyed by PropertyName, and the string getters return an empty string in place
 * of null. The display names, the header status text and the country and state titles are computed
 * from those columns on each read and are left out of JSON. The country and state titles come from
 * ListCountryService and ListCountryStateService, looked up by this row's server_id and the stored
 * id.
 */
using System;
using System.Linq;
using System.Security;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
using ALVITIA.DatabaseSchema;
using ALVITIA.Retail;
using Newtonsoft.Json;

namespace ALVITIA.Models
{
    /// <summary>
    /// User address
    /// </summary>
    [TableAttribute("user_address")]
    public sealed class UserAddressModel : Model<UserAddressTable>
    {
        public UserAddressModel(ModelParameters parameters) : base(parameters)
        {
        }

        /// <summary>
        /// Builds a new, unsaved address in INSERT mode. Json.NET uses the [JsonConstructor]
        /// overload instead.
        /// </summary>
        private UserAddressModel() : base(new ModelParameters()
        {
            Mode = ModelCreationMode.INSERT
        })
        {
        }

        /// <summary>
        /// Addresses read from JSON are built in UPDATE mode with the server_id and id from the
        /// payload.
        /// </summary>
        [JsonConstructor]
        private UserAddressModel([JsonProperty("server_id")] ServerIdentifier server_id, [JsonProperty("id")] RowIdentifier id) : base(new ModelParameters()
        {
            Mode = ModelCreationMode.UPDATE,
            server_id = server_id,
            id = id
        })
        {
        }

        [Column("user_address_addr_city")]
        [JsonProperty("user_address_addr_city")]
        public String user_address_addr_city { get => GetPropertyValue<String>(PropertyName.user_address_addr_city) ?? string.Empty; set => SetPropertyValue(PropertyName.user_address_addr_city, value); }

        /// <summary>
        /// Stores only the country row id. user_address_addr_country below turns it into a title.
        /// </summary>
        [Column("user_address_addr_country_id")]
        [JsonProperty("user_address_addr_country_id")]
        public RowIdentifier user_address_addr_country_id { get => GetPropertyValue<RowIdentifier>(PropertyName.user_address_addr_country_id); set => SetPropertyValue(PropertyName.user_address_addr_country_id, value); }

        [Column("user_address_addr_country_state_id")]
        [JsonProperty("user_address_addr_country_state_id")]
        public RowIdentifier user_address_addr_country_state_id { get => GetPropertyValue<RowIdentifier>(PropertyName.user_address_addr_country_state_id); set => SetPropertyValue(PropertyName.user_address_addr_country_state_id, value); }

        [Column("user_address_addr_street")]
        [JsonProperty("user_address_addr_street")]
        public String user_address_addr_street { get => GetPropertyValue<String>(PropertyName.user_address_addr_street) ?? string.Empty; set => SetPropertyValue(PropertyName.user_address_addr_street, value); }

        [Column("user_address_addr_street2")]
        [JsonProperty("user_address_addr_street2")]
        public String user_address_addr_street2 { get => GetPropertyValue<String>(PropertyName.user_address_addr_street2) ?? string.Empty; set => SetPropertyValue(PropertyName.user_address_addr_street2, value); }

        [Column("user_address_addr_zip")]
        [JsonProperty("user_address_addr_zip")]
        public String user_address_addr_zip { get => GetPropertyValue<String>(PropertyName.user_address_addr_zip) ?? string.Empty; set => SetPropertyValue(PropertyName.user_address_addr_zip, value); }

        [Column("user_address_geo_lat")]
        [JsonProperty("user_address_geo_lat")]
        [JsonConverter(typeof(DoubleConverter))]
        public Double user_address_geo_lat { get => GetPropertyValue<Double>(PropertyName.user_address_geo_lat); set => SetPropertyValue(PropertyName.user_address_geo_lat, value); }

        [Column("user_address_geo_lng")]
        [JsonProperty("user_address_geo_lng")]
        [JsonConverter(typeof(DoubleConverter))]
        public Double user_address_geo_lng { get => GetPropertyValue<Double>(PropertyName.user_address_geo_lng); set => SetPropertyValue(PropertyName.user_address_geo_lng, value); }

        /// <summary>
        /// HeaderStatus treats this as a flag, and only the value 1 counts as current.
        /// </summary>
        [Column("user_address_is_current")]
        [JsonProperty("user_address_is_current")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public UInt32 user_address_is_current { get => GetPropertyValue<UInt32>(PropertyName.user_address_is_current); set => SetPropertyValue(PropertyName.user_address_is_current, value); }

        [Column("user_address_name")]
        [JsonProperty("user_address_name")]
        public String user_address_name { get => GetPropertyValue<String>(PropertyName.user_address_name) ?? string.Empty; set => SetPropertyValue(PropertyName.user_address_name, value); }

        [Column("user_address_name_more")]
        [JsonProperty("user_address_name_more")]
        public String user_address_name_more { get => GetPropertyValue<String>(PropertyName.user_address_name_more) ?? string.Empty; set => SetPropertyValue(PropertyName.user_address_name_more, value); }

        [Column("user_address_type")]
        [JsonProperty("user_address_type")]
        public String user_address_type { get => GetPropertyValue<String>(PropertyName.user_address_type) ?? string.Empty; set => SetPropertyValue(PropertyName.user_address_type, value); }

        [Column("user_address_user_id")]
        [JsonProperty("user_address_user_id")]
        public RowIdentifier user_address_user_id { get => GetPropertyValue<RowIdentifier>(PropertyName.user_address_user_id); set => SetPropertyValue(PropertyName.user_address_user_id, value); }

        /// <summary>
        /// Only calls the base hook, so saving an address behaves as it does for any Model. Any
        /// logic added here should keep the base call.
        /// </summary>
        public override void OnSaving()
        {
            base.OnSaving();
        }

        /// <summary>
        /// Builds the long label from six fields in a fixed order, drops any that are empty or
        /// whitespace, and joins the rest with ", ". For example, name "Depot", name_more "",
        /// street "Main St 4", street2 " ", zip "10115" and city "Town" give "Depot, Main St 4,
        /// 10115, Town".
        /// </summary>
        protected override string _getDisplayNameLong()
        {
            return new[]
            {
                user_address_name,
                user_address_name_more,
                user_address_addr_street,
                user_address_addr_street2,
                user_address_addr_zip,
                user_address_addr_city
            }
                .Where(s => !string.IsNullOrWhiteSpace(s))
                .Join(", ");
        }

        /// <summary>
        /// The short label keeps only name, street, zip and city, with the same whitespace filter.
        /// The example above gives the same text here, because name_more and street2 were blank.
        /// </summary>
        protected override string _getDisplayNameShort()
        {
            return new[]
            {
                user_address_name,
                user_address_addr_street,
                user_address_addr_zip,
                user_address_addr_city
            }
                .Where(s => !string.IsNullOrWhiteSpace(s))
                .Join(", ");
        }

        /// <summary>
        /// Label for the address header: the value 1 yields the translated current text, and 0 or
        /// any other value yields the not-current text.
        /// </summary>
        [JsonIgnore]
        public String HeaderStatus
        {
            get
            {
                if (user_address_is_current == 1U)
                {
                    return "#user_address current".Translate();
                }

                return "#user_address not current".Translate();
            }
        }

        /// <summary>
        /// Resolves the country title through ListCountryService on every read. The
        /// null-conditional makes the result null when GetById returns null.
        /// </summary>
        [JsonIgnore]
        public String user_address_addr_country
        {
            get => Wrapper.Get<ListCountryService>().GetById(this.server_id, this.user_address_addr_country_id)?.country_title;
        }

        /// <summary>
        /// Same lookup for the state title through ListCountryStateService. It is also null when no
        /// state is returned.
        /// </summary>
        [JsonIgnore]
        public String user_address_addr_country_state
        {
            get => Wrapper.Get<ListCountryStateService>().GetById(this.server_id, this.user_address_addr_country_state_id)?.country_state_title;
        }
    }

    public sealed class UserAddressTable : Table
    {
        /// <summary>
        /// Mirrors the thirteen [Column] properties above by name and type. The computed properties
        /// have no column and are not mapped.
        /// </summary>
        public UserAddressTable() : base("user_address", typeof(UserAddressModel))
        {
            AddMapping("user_address_addr_city", typeof(String));
            AddMapping("user_address_addr_country_id", typeof(RowIdentifier));
            AddMapping("user_address_addr_country_state_id", typeof(RowIdentifier));
            AddMapping("user_address_addr_street", typeof(String));
            AddMapping("user_address_addr_street2", typeof(String));
            AddMapping("user_address_addr_zip", typeof(String));
            AddMapping("user_address_geo_lat", typeof(Double));
            AddMapping("user_address_geo_lng", typeof(Double));
            AddMapping("user_address_is_current", typeof(UInt32));
            AddMapping("user_address_name", typeof(String));
            AddMapping("user_address_name_more", typeof(String));
            AddMapping("user_address_type", typeof(String));
            AddMapping("user_address_user_id", typeof(RowIdentifier));
        }
    }
}
