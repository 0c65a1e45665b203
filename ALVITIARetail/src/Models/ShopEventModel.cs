/*
 * Maps one row of the shop_event table to an object with eight public properties, each read and
 * written through the Model<ShopEventTable> base under a fixed constant that its getter and setter
 * share. The Column and JsonProperty attributes give every property one name for the table and for
 * JSON, and those names and types match the mappings ShopEventTable registers. Three constructors
 * hand the base a ModelCreationMode and, for the JSON path, the server and row identifiers.
 */
#region Using Directives

using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;

using Newtonsoft.Json;


using ALVITIA.Standard.Attributes;

#endregion

namespace ALVITIA.Models
{
    /// <summary>
    /// The table name here is the same one ShopEventTable passes to its base constructor.
    /// </summary>
    [Table("shop_event")]
    public class ShopEventModel : Model<ShopEventTable>
    {
        #region Constructors

        /// <summary>
        /// Forwards caller-built parameters unchanged, so mode and identifiers are whatever the
        /// caller set.
        /// </summary>
        public ShopEventModel(ModelParameters parameters) : base(parameters)
        {
        }

        /// <summary>
        /// Starts the model in Create mode with no server or row identifier given here.
        /// </summary>
        private ShopEventModel() : base(new ModelParameters() { Mode = ModelCreationMode.Create })
        {
            // NOOP
        }

        /// <summary>
        /// Newtonsoft.Json uses this constructor when deserializing: server_id and id come from the
        /// JSON keys of those names, the model starts in FromServer mode, and the other
        /// JsonProperty members are then set through their setters.
        /// </summary>
        [JsonConstructor]
        private ShopEventModel([JsonProperty("server_id")] ServerIdentifier server_id, [JsonProperty("id")] RowIdentifier id) : base(new ModelParameters() { Mode = ModelCreationMode.FromServer, server_id = server_id, id = id })
        {
            // NOOP
        }

        #endregion

        #region Public properties

        [Column("shop_event_category")]
        [JsonProperty("shop_event_category")]
        public string shop_event_category
        {
            get
            {
                // The ?? turns a null from the base into an empty string, so this getter never
                // returns null; the setter stores whatever it is given, null included.
                return GetPropertyValue<string>(unchecked((PropertyNameHash)(-401076410252588116L))) ?? string.Empty;
            }

            set
            {
                // Must use the same constant as the getter above, or the value is written to a
                // slot the getter never reads.
                SetPropertyValue(unchecked((PropertyNameHash)(-401076410252588116L)), value);
            }
        }

        [Column("shop_event_division_cluster_id")]
        [JsonProperty("shop_event_division_cluster_id")]
        public RowIdentifier shop_event_division_cluster_id
        {
            get
            {
                // RowIdentifier getters return the stored value with no fallback, unlike the
                // string getters.
                return GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-2456712535091146539L)));
            }

            set
            {
                SetPropertyValue(unchecked((PropertyNameHash)(-2456712535091146539L)), value);
            }
        }

        [Column("shop_event_division_id")]
        [JsonProperty("shop_event_division_id")]
        public RowIdentifier shop_event_division_id
        {
            get
            {
                return GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-3737816658976689227L)));
            }

            set
            {
                SetPropertyValue(unchecked((PropertyNameHash)(-3737816658976689227L)), value);
            }
        }

        [Column("shop_event_division_sub_id")]
        [JsonProperty("shop_event_division_sub_id")]
        public RowIdentifier shop_event_division_sub_id
        {
            get
            {
                return GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-3149026566973269035L)));
            }

            set
            {
                SetPropertyValue(unchecked((PropertyNameHash)(-3149026566973269035L)), value);
            }
        }

        [Column("shop_event_message")]
        [JsonProperty("shop_event_message")]
        public string shop_event_message
        {
            get
            {
                return GetPropertyValue<string>(unchecked((PropertyNameHash)(-4931677493660041714L))) ?? string.Empty;
            }

            set
            {
                SetPropertyValue(unchecked((PropertyNameHash)(-4931677493660041714L)), value);
            }
        }

        /// <summary>
        /// Indexed pairs with hasIndex: true for this column in ShopEventTable; it is the only
        /// indexed column of this model.
        /// </summary>
        [Column("shop_event_shop_id")]
        [JsonProperty("shop_event_shop_id")]
        [ALVITIA.Standard.Attributes.Indexed]
        public RowIdentifier shop_event_shop_id
        {
            get
            {
                return GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-975628940868396083L)));
            }

            set
            {
                SetPropertyValue(unchecked((PropertyNameHash)(-975628940868396083L)), value);
            }
        }

        [Column("shop_event_title")]
        [JsonProperty("shop_event_title")]
        public string shop_event_title
        {
            get
            {
                return GetPropertyValue<string>((PropertyNameHash)3015112522735318881L) ?? string.Empty;
            }

            set
            {
                SetPropertyValue((PropertyNameHash)3015112522735318881L, value);
            }
        }

        [Column("shop_event_user_id")]
        [JsonProperty("shop_event_user_id")]
        public RowIdentifier shop_event_user_id
        {
            get
            {
                return GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-2431689333743197993L)));
            }

            set
            {
                SetPropertyValue(unchecked((PropertyNameHash)(-2431689333743197993L)), value);
            }
        }

        #endregion
    }
}
