/*
 * Maps one row of the shop_visibility table and turns it into the form used for visibility rules.
 * Twenty-two column-backed properties read and write through the Model<ShopVisibilityTable> base.
 * Load lets the base load first, then copies rule, order, importance and the source_ and target_
 * columns into plain auto-properties typed for the visibility interface, and builds a cached list
 * of non-empty parameters. ToString, GetParameters and GetParameterAsString only return what the
 * last Load cached, so before Load they give empty or default results. The three can_ columns are
 * stored and serialized, but Load does not copy them.
 */
#region Using Directives

using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Standard;
using ALVITIA.Standard.JsonConverters;

using Newtonsoft.Json;

using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

using ALVITIA.Standard.Attributes;

#endregion

namespace ALVITIA.Models
{
    /// <summary>
    /// The interface is served by the auto-properties in the interface region, not by the
    /// column-backed properties.
    /// </summary>
    [Table("shop_visibility")]
    public sealed class ShopVisibilityModel : Model<ShopVisibilityTable>, IVisibilityModelWithSourceUser
    {
        #region Constructors

        /// <summary>
        /// Parameters are forwarded to the base unchanged.
        /// </summary>
        public ShopVisibilityModel(ModelParameters parameters) : base(parameters)
        {
        }

        /// <summary>
        /// Create mode, no identifiers.
        /// </summary>
        private ShopVisibilityModel() : base(new ModelParameters() { Mode = ModelCreationMode.Create })
        {
            // NOOP
        }

        /// <summary>
        /// Newtonsoft.Json enters here with server_id and id from the JSON, and the model starts in
        /// FromServer mode; the JsonProperty members are set afterwards. This constructor does not
        /// call Load, so the interface values and parameter cache stay unset until Load runs.
        /// </summary>
        [JsonConstructor]
        private ShopVisibilityModel([JsonProperty("server_id")] ServerIdentifier server_id, [JsonProperty("id")] RowIdentifier id) : base(new ModelParameters() { Mode = ModelCreationMode.FromServer, server_id = server_id, id = id })
        {
            // NOOP
        }

        #endregion

        #region Public properties

        /// <summary>
        /// The uint columns use UnsignedIntConverter for JSON; of these, only order and importance
        /// feed Load.
        /// </summary>
        [Column("shop_visibility_can_edit_shop")]
        [JsonProperty("shop_visibility_can_edit_shop")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint shop_visibility_can_edit_shop
        {
            get
            {
                // Unlike the string getters, the uint getters have no fallback.
                return GetPropertyValue<uint>((PropertyNameHash)1355125341833196745L);
            }

            set
            {
                SetPropertyValue((PropertyNameHash)1355125341833196745L, value);
            }
        }

        [Column("shop_visibility_can_enumerate_shop")]
        [JsonProperty("shop_visibility_can_enumerate_shop")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint shop_visibility_can_enumerate_shop
        {
            get
            {
                return GetPropertyValue<uint>(unchecked((PropertyNameHash)(-2402452295879202705L)));
            }

            set
            {
                SetPropertyValue(unchecked((PropertyNameHash)(-2402452295879202705L)), value);
            }
        }

        [Column("shop_visibility_can_see_shop")]
        [JsonProperty("shop_visibility_can_see_shop")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint shop_visibility_can_see_shop
        {
            get
            {
                return GetPropertyValue<uint>(unchecked((PropertyNameHash)(-4267698649294785029L)));
            }

            set
            {
                SetPropertyValue(unchecked((PropertyNameHash)(-4267698649294785029L)), value);
            }
        }

        /// <summary>
        /// Widened to long when Load copies it into importance.
        /// </summary>
        [Column("shop_visibility_importance")]
        [JsonProperty("shop_visibility_importance")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint shop_visibility_importance
        {
            get
            {
                return GetPropertyValue<uint>((PropertyNameHash)5836850428227380374L);
            }

            set
            {
                SetPropertyValue((PropertyNameHash)5836850428227380374L, value);
            }
        }

        [Column("shop_visibility_order")]
        [JsonProperty("shop_visibility_order")]
        [JsonConverter(typeof(UnsignedIntConverter))]
        public uint shop_visibility_order
        {
            get
            {
                return GetPropertyValue<uint>((PropertyNameHash)1619965496998026381L);
            }

            set
            {
                SetPropertyValue((PropertyNameHash)1619965496998026381L, value);
            }
        }

        [Column("shop_visibility_rule")]
        [JsonProperty("shop_visibility_rule")]
        public string shop_visibility_rule
        {
            get
            {
                // Gives an empty string instead of null, so the rule entry in the parameter list
                // is never null.
                return GetPropertyValue<string>(unchecked((PropertyNameHash)(-4377841283809108423L))) ?? string.Empty;
            }

            set
            {
                SetPropertyValue(unchecked((PropertyNameHash)(-4377841283809108423L)), value);
            }
        }

        /// <summary>
        /// The division ids are text here, while the event and file models use RowIdentifier; Load
        /// passes all three through NullIfZero.
        /// </summary>
        [Column("shop_visibility_source_division_cluster_id")]
        [JsonProperty("shop_visibility_source_division_cluster_id")]
        public string shop_visibility_source_division_cluster_id
        {
            get
            {
                return GetPropertyValue<string>(unchecked((PropertyNameHash)(-3808896881250129375L))) ?? string.Empty;
            }

            set
            {
                SetPropertyValue(unchecked((PropertyNameHash)(-3808896881250129375L)), value);
            }
        }

        [Column("shop_visibility_source_division_id")]
        [JsonProperty("shop_visibility_source_division_id")]
        public string shop_visibility_source_division_id
        {
            get
            {
                return GetPropertyValue<string>((PropertyNameHash)6992899963962549312L) ?? string.Empty;
            }

            set
            {
                SetPropertyValue((PropertyNameHash)6992899963962549312L, value);
            }
        }

        [Column("shop_visibility_source_division_sub_id")]
        [JsonProperty("shop_visibility_source_division_sub_id")]
        public string shop_visibility_source_division_sub_id
        {
            get
            {
                return GetPropertyValue<string>((PropertyNameHash)1146252293127193682L) ?? string.Empty;
            }

            set
            {
                SetPropertyValue((PropertyNameHash)1146252293127193682L, value);
            }
        }

        /// <summary>
        /// Load copies company and role to the interface properties as read, without NullIfZero.
        /// </summary>
        [Column("shop_visibility_source_user_company")]
        [JsonProperty("shop_visibility_source_user_company")]
        public string shop_visibility_source_user_company
        {
            get
            {
                return GetPropertyValue<string>(unchecked((PropertyNameHash)(-3133392179135326591L))) ?? string.Empty;
            }

            set
            {
                SetPropertyValue(unchecked((PropertyNameHash)(-3133392179135326591L)), value);
            }
        }


        [Column("shop_visibility_source_user_role")]
        [JsonProperty("shop_visibility_source_user_role")]
        public string shop_visibility_source_user_role
        {
            get
            {
                return GetPropertyValue<string>((PropertyNameHash)2020767061002314125L) ?? string.Empty;
            }

            set
            {
                SetPropertyValue((PropertyNameHash)2020767061002314125L, value);
            }
        }


        /// <summary>
        /// Goes through NullIfZero in Load, like the country id and the three division ids.
        /// </summary>
        [Column("shop_visibility_target_shop_account_id")]
        [JsonProperty("shop_visibility_target_shop_account_id")]
        public string shop_visibility_target_shop_account_id
        {
            get
            {
                return GetPropertyValue<string>((PropertyNameHash)8730084026526134135L) ?? string.Empty;
            }

            set
            {
                SetPropertyValue((PropertyNameHash)8730084026526134135L, value);
            }
        }

        [Column("shop_visibility_target_shop_addr_city")]
        [JsonProperty("shop_visibility_target_shop_addr_city")]
        public string shop_visibility_target_shop_addr_city
        {
            get
            {
                return GetPropertyValue<string>((PropertyNameHash)1610845194316352814L) ?? string.Empty;
            }

            set
            {
                SetPropertyValue((PropertyNameHash)1610845194316352814L, value);
            }
        }

        [Column("shop_visibility_target_shop_addr_country_id")]
        [JsonProperty("shop_visibility_target_shop_addr_country_id")]
        public string shop_visibility_target_shop_addr_country_id
        {
            get
            {
                return GetPropertyValue<string>((PropertyNameHash)767384725949900804L) ?? string.Empty;
            }

            set
            {
                SetPropertyValue((PropertyNameHash)767384725949900804L, value);
            }
        }

        [Column("shop_visibility_target_shop_addr_zip")]
        [JsonProperty("shop_visibility_target_shop_addr_zip")]
        public string shop_visibility_target_shop_addr_zip
        {
            get
            {
                return GetPropertyValue<string>((PropertyNameHash)3075095625812937826L) ?? string.Empty;
            }

            set
            {
                SetPropertyValue((PropertyNameHash)3075095625812937826L, value);
            }
        }

        [Column("shop_visibility_target_shop_channel")]
        [JsonProperty("shop_visibility_target_shop_channel")]
        public string shop_visibility_target_shop_channel
        {
            get
            {
                return GetPropertyValue<string>((PropertyNameHash)381352170977416084L) ?? string.Empty;
            }

            set
            {
                SetPropertyValue((PropertyNameHash)381352170977416084L, value);
            }
        }

        [Column("shop_visibility_target_shop_channel_cluster")]
        [JsonProperty("shop_visibility_target_shop_channel_cluster")]
        public string shop_visibility_target_shop_channel_cluster
        {
            get
            {
                return GetPropertyValue<string>(unchecked((PropertyNameHash)(-3607687914111668755L))) ?? string.Empty;
            }

            set
            {
                SetPropertyValue(unchecked((PropertyNameHash)(-3607687914111668755L)), value);
            }
        }

        [Column("shop_visibility_target_shop_name")]
        [JsonProperty("shop_visibility_target_shop_name")]
        public string shop_visibility_target_shop_name
        {
            get
            {
                return GetPropertyValue<string>((PropertyNameHash)2038080120048422239L) ?? string.Empty;
            }

            set
            {
                SetPropertyValue((PropertyNameHash)2038080120048422239L, value);
            }
        }


        /// <summary>
        /// The four param columns are copied to the interface unchanged.
        /// </summary>
        [Column("shop_visibility_target_shop_param1")]
        [JsonProperty("shop_visibility_target_shop_param1")]
        public string shop_visibility_target_shop_param1
        {
            get
            {
                return GetPropertyValue<string>((PropertyNameHash)7225908519560109587L) ?? string.Empty;
            }

            set
            {
                SetPropertyValue((PropertyNameHash)7225908519560109587L, value);
            }
        }

        [Column("shop_visibility_target_shop_param2")]
        [JsonProperty("shop_visibility_target_shop_param2")]
        public string shop_visibility_target_shop_param2
        {
            get
            {
                return GetPropertyValue<string>((PropertyNameHash)5567186868473268861L) ?? string.Empty;
            }

            set
            {
                SetPropertyValue((PropertyNameHash)5567186868473268861L, value);
            }
        }

        [Column("shop_visibility_target_shop_param3")]
        [JsonProperty("shop_visibility_target_shop_param3")]
        public string shop_visibility_target_shop_param3
        {
            get
            {
                return GetPropertyValue<string>((PropertyNameHash)6326315460448573049L) ?? string.Empty;
            }

            set
            {
                SetPropertyValue((PropertyNameHash)6326315460448573049L, value);
            }
        }

        [Column("shop_visibility_target_shop_param4")]
        [JsonProperty("shop_visibility_target_shop_param4")]
        public string shop_visibility_target_shop_param4
        {
            get
            {
                return GetPropertyValue<string>((PropertyNameHash)3441142544469218755L) ?? string.Empty;
            }

            set
            {
                SetPropertyValue((PropertyNameHash)3441142544469218755L, value);
            }
        }

        #endregion

        #region IVisibilityModel implementation

        /// <summary>
        /// Set only in Load, from shop_visibility_rule; it is null until Load runs.
        /// </summary>
        public string rule 
        {
            get;
           
            set;
        }
        /// <summary>
        /// Long, although the column is uint; every uint fits, for example 4294967295 stays
        /// 4294967295.
        /// </summary>
        public long order 
        {
            get;
            
            set;
        }
        public long importance 
        {
            get;
           
            set;
        }

        /// <summary>
        /// Each VisibilityValue below is assigned a string in Load, which relies on a conversion
        /// from string; until then each keeps its type's default.
        /// </summary>
        public VisibilityValue source_user_company 
        {
            get;
          
            set;
        }
        public VisibilityValue source_user_role 
        {
            get;
            
            set;
        }
        /// <summary>
        /// Has no column behind it, and Load always sets it to an empty string.
        /// </summary>
        public VisibilityValue source_user_name
        {
            get;
            set;
        }

        public VisibilityValue source_division_id 
        {
            get;
           
            set;
        }

        public VisibilityValue source_division_cluster_id 
        {
            get;
            
            set;
        }

        public VisibilityValue source_division_sub_id 
        {
            get;
          
            set;
        }
        public VisibilityValue target_shop_account_id 
        {
            get;
           
            set;
        }
        public VisibilityValue target_shop_channel 
        {
            get;
           
            set;
        }
        public VisibilityValue target_shop_channel_cluster 
        {
            get;
            
            set;
        }
        public VisibilityValue target_shop_addr_zip 
        {
            get;
           
            set;
        }
        public VisibilityValue target_shop_addr_city 
        {
            get;
            
            set;
        }
        public VisibilityValue target_shop_addr_country_id 
        {
            get;
            
            set;
        }
        public VisibilityValue target_shop_name 
        {
            get;
           
            set;
        }
        public VisibilityValue target_shop_param1 
        {
            get;
           
            set;
        }
        public VisibilityValue target_shop_param2 
        {
            get;
            
            set;
        }
        public VisibilityValue target_shop_param3 
        {
            get;
            
            set;
        }
        public VisibilityValue target_shop_param4 
        {
            get;
            
            set;
        }

        /// <summary>
        /// Name/value pairs cached at the end of Load in insertion order. Until Load runs this is a
        /// default ImmutableArray, whose IsDefault is true.
        /// </summary>
        private ImmutableArray<(string name, string value)> _parameters;
        /// <summary>
        /// The same pairs joined with ", "; null until Load runs.
        /// </summary>
        private string _parametersAsString;
        #endregion

        #region Overrides

        public override string ToString()
        {
            // Before Load, the interpolated null gives "[ShopVisibilityModel: ]".
            return $"[ShopVisibilityModel: {GetParameterAsString()}]";
        }

        /// <summary>
        /// Gets the parameter values as one string, e.g. for debug outputs.
        /// </summary>
        /// <returns>The parameter as string.</returns>
        public string GetParameterAsString()
        {
            // Returns the text fixed at the last Load; later property changes appear only after
            // Load runs again.
            return _parametersAsString;
        }

        public ImmutableArray<(string name, string value)> GetParameters()
        {
            // Returns the array from the last Load; callers that may run before Load should check
            // IsDefault.
            return _parameters;
        }

        /// <summary>
        /// Order matters here. base.Load runs first, then the interface properties are copied from
        /// the column-backed getters, and only then is the parameter cache rebuilt, so both reflect
        /// the same state. Calling Load again replaces all of them.
        /// </summary>
        public override void Load()
        {
            base.Load();

            // The getter already turns null into an empty string, so rule is never null after
            // Load.
            this.rule = this.shop_visibility_rule ?? string.Empty;
            // uint to long is an implicit widening with no loss.
            this.order = this.shop_visibility_order;
            this.importance = this.shop_visibility_importance;

            // These getters return an empty string rather than null, so ?. never short-circuits
            // here and NullIfZero receives every value, empty ones included.
            this.source_division_cluster_id = this.shop_visibility_source_division_cluster_id?.NullIfZero();
            this.source_division_id = this.shop_visibility_source_division_id?.NullIfZero();
            this.source_division_sub_id = this.shop_visibility_source_division_sub_id?.NullIfZero();

            // Company and role are assigned as read, without NullIfZero.
            this.source_user_company = this.shop_visibility_source_user_company;
            this.source_user_role = this.shop_visibility_source_user_role;

            this.source_user_name = "";             // not needed here

            // The account and country ids go through NullIfZero, like the division ids; the other
            // target fields do not.
            this.target_shop_account_id = this.shop_visibility_target_shop_account_id?.NullIfZero();

            this.target_shop_channel = this.shop_visibility_target_shop_channel;
            this.target_shop_channel_cluster = this.shop_visibility_target_shop_channel_cluster;

            this.target_shop_addr_zip = this.shop_visibility_target_shop_addr_zip;
            this.target_shop_addr_city = this.shop_visibility_target_shop_addr_city;
            this.target_shop_addr_country_id = this.shop_visibility_target_shop_addr_country_id?.NullIfZero();
            this.target_shop_name = this.shop_visibility_target_shop_name;

            this.target_shop_param1 = this.shop_visibility_target_shop_param1;
            this.target_shop_param2 = this.shop_visibility_target_shop_param2;
            this.target_shop_param3 = this.shop_visibility_target_shop_param3;
            this.target_shop_param4 = this.shop_visibility_target_shop_param4;

            // Build a list of calculation parameter values, to be passed to the debug outputs.
            var parameters = new List<(string name, string value)>();
            // The four fixed entries always come first and appear even when empty; for example, an
            // empty rule still yields ("rule", "").
            parameters.Add(("id", this.id.ToString()));
            parameters.Add(("rule", this.shop_visibility_rule));

            parameters.Add(("order", this.shop_visibility_order.ToString()));
            parameters.Add(("importance", this.shop_visibility_importance.ToString()));

            // Selects every column whose property name begins with either prefix, in the order
            // Table.Columns.Values yields them. ShopVisibilityTable maps all such columns as
            // string, so reading them with GetPropertyValue<string> matches their type.
            foreach (var c in this.Table.Columns.Values.Where(c => c.PropertyName.StartsWithAny("shop_visibility_source_", "shop_visibility_target_")))
            {
                var value = this.GetPropertyValue<string>(c.PropertyName);
                // Empty values are left out. For example, zip "12345" with an empty city adds just
                // one entry, for the zip.
                if (!string.IsNullOrEmpty(value))
                {
                    // ReplaceStart gets the shared prefix and an empty replacement, so
                    // shop_visibility_target_shop_addr_zip is listed as target_shop_addr_zip.
                    var paramName = c.PropertyName.ReplaceStart("shop_visibility_", "");
                    parameters.Add((paramName, value));
                }
            }
            // Both caches come from the same list, so the array and the string describe the same
            // entries.
            _parameters = parameters.ToImmutableArray();
            _parametersAsString = parameters.Join(", ");
        }
        #endregion
    }
}
