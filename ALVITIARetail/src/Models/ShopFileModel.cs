/*
 * Maps one row of the shop_file table to an object with six text and two RowIdentifier properties,
 * each read and written through the Model<ShopFileTable> base under a fixed constant shared by its
 * getter and setter. Column and JsonProperty give every property one name for the table and for
 * JSON, matching the mappings in ShopFileTable. The two properties marked Indexed are the two
 * columns that table registers with an index. The constructors differ only in the
 * ModelCreationMode and identifiers they hand to the base.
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
    /// Binds to shop_file, the same table name ShopFileTable passes to its base.
    /// </summary>
    [Table("shop_file")]
    public sealed class ShopFileModel : Model<ShopFileTable>
    {
        #region Constructors

        /// <summary>
        /// Parameters go to the base unchanged.
        /// </summary>
        public ShopFileModel(ModelParameters parameters) : base(parameters)
        {
        }

        /// <summary>
        /// Create mode with no identifiers set here.
        /// </summary>
        private ShopFileModel() : base(new ModelParameters() { Mode = ModelCreationMode.Create })
        {
            // NOOP
        }

        /// <summary>
        /// Deserialization path: Newtonsoft.Json passes the JSON server_id and id here, the model
        /// starts in FromServer mode, and the other JsonProperty members are set afterwards through
        /// their setters.
        /// </summary>
        [JsonConstructor]
        private ShopFileModel([JsonProperty("server_id")] ServerIdentifier server_id, [JsonProperty("id")] RowIdentifier id) : base(new ModelParameters() { Mode = ModelCreationMode.FromServer, server_id = server_id, id = id })
        {
            // NOOP
        }

        #endregion

        #region Public properties

        [Column("shop_file_category")]
        [JsonProperty("shop_file_category")]
        public string shop_file_category
        {
            get
            {
                // A null from the base becomes an empty string, so reading never yields null, even
                // before any value is set.
                return GetPropertyValue<string>(unchecked((PropertyNameHash)(-5989816614502528827L))) ?? string.Empty;
            }

            set
            {
                SetPropertyValue(unchecked((PropertyNameHash)(-5989816614502528827L)), value);
            }
        }

        [Column("shop_file_description")]
        [JsonProperty("shop_file_description")]
        public string shop_file_description
        {
            get
            {
                return GetPropertyValue<string>((PropertyNameHash)1330732553008613490L) ?? string.Empty;
            }

            set
            {
                SetPropertyValue((PropertyNameHash)1330732553008613490L, value);
            }
        }

        /// <summary>
        /// Indexed, like shop_file_shop_id; both carry hasIndex: true in ShopFileTable.
        /// </summary>
        [Column("shop_file_division_id")]
        [JsonProperty("shop_file_division_id")]
        [ALVITIA.Standard.Attributes.Indexed]
        public RowIdentifier shop_file_division_id
        {
            get
            {
                return GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-783254410948961837L)));
            }

            set
            {
                SetPropertyValue(unchecked((PropertyNameHash)(-783254410948961837L)), value);
            }
        }

        /// <summary>
        /// Held as text rather than as a Guid; the table maps this column as string too.
        /// </summary>
        [Column("shop_file_file_guid")]
        [JsonProperty("shop_file_file_guid")]
        public string shop_file_file_guid
        {
            get
            {
                return GetPropertyValue<string>((PropertyNameHash)4748427273458399074L) ?? string.Empty;
            }

            set
            {
                SetPropertyValue((PropertyNameHash)4748427273458399074L, value);
            }
        }

        [Column("shop_file_mime")]
        [JsonProperty("shop_file_mime")]
        public string shop_file_mime
        {
            get
            {
                return GetPropertyValue<string>((PropertyNameHash)3272779034733360644L) ?? string.Empty;
            }

            set
            {
                SetPropertyValue((PropertyNameHash)3272779034733360644L, value);
            }
        }

        [Column("shop_file_shop_asset_guid")]
        [JsonProperty("shop_file_shop_asset_guid")]
        public string shop_file_shop_asset_guid
        {
            get
            {
                return GetPropertyValue<string>(unchecked((PropertyNameHash)(-6484904751004031114L))) ?? string.Empty;
            }

            set
            {
                SetPropertyValue(unchecked((PropertyNameHash)(-6484904751004031114L)), value);
            }
        }

        [Column("shop_file_shop_id")]
        [JsonProperty("shop_file_shop_id")]
        [ALVITIA.Standard.Attributes.Indexed]
        public RowIdentifier shop_file_shop_id
        {
            get
            {
                // No fallback for RowIdentifier: the getter returns whatever the base yields.
                return GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-3599284660129892253L)));
            }

            set
            {
                SetPropertyValue(unchecked((PropertyNameHash)(-3599284660129892253L)), value);
            }
        }

        [Column("shop_file_title")]
        [JsonProperty("shop_file_title")]
        public string shop_file_title
        {
            get
            {
                return GetPropertyValue<string>(unchecked((PropertyNameHash)(-1413028962016352427L))) ?? string.Empty;
            }

            set
            {
                SetPropertyValue(unchecked((PropertyNameHash)(-1413028962016352427L)), value);
            }
        }

        #endregion
    }
}
