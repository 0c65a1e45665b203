/*
 * Represents one row of request_orderlimit_group as a model over RequestOrderlimitGroupTable,
 * exposing its three columns as string properties. Ordinary code builds it from ModelParameters. A
 * private parameterless constructor sets Serialization mode, and the JsonConstructor rebuilds an
 * Existing row from its server_id and id. Each property reads and writes through the base
 * GetPropertyValue and SetPropertyValue by column name, so the model keeps no fields of its own.
 */
using Newtonsoft.Json;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.DatabaseSchema;

namespace ALVITIA.Models
{
    /// <summary>
    /// RequestOrderlimitGroupModel.
    /// </summary>
    [TableAttribute("request_orderlimit_group")]
    public sealed class RequestOrderlimitGroupModel : Model<RequestOrderlimitGroupTable>
    {
        /// <summary>
        /// Create a new model instance.
        /// </summary>
        /// <param name="parameters">Model parameters.</param>
        public RequestOrderlimitGroupModel(ModelParameters parameters) : base(parameters)
        {
        }

        /// <summary>
        /// Create a new instance suitable for serialization.
        /// </summary>
        private RequestOrderlimitGroupModel() : base(new ModelParameters { Mode = ModelCreationMode.Serialization })
        {
        }

        /// <summary>
        /// Create an existing model instance from json.
        /// </summary>
        /// <param name="server_id">Model id on the server.</param>
        /// <param name="id">The model id.</param>
        [JsonConstructor]
        private RequestOrderlimitGroupModel([JsonProperty]ServerIdentifier server_id, [JsonProperty]RowIdentifier id) : base(new ModelParameters { Mode = ModelCreationMode.Existing, server_id = server_id, id = id })
        {
        }

        /// <summary>
        /// The column name string is repeated in the Column attribute, the JSON name, both
        /// accessors and the table mapping, so a rename touches every copy.
        /// </summary>
        [Column("request_orderlimit_group_entity_ids"), JsonProperty("request_orderlimit_group_entity_ids")]
        public string request_orderlimit_group_entity_ids
        {
            get
            {
                // A null stored value comes back as string.Empty, so callers never see null from
                // this getter.
                return GetPropertyValue<string>("request_orderlimit_group_entity_ids") ?? string.Empty;
            }
            set
            {
                // The value is passed on as given, so setting null reads back as an empty string
                // through the getter.
                SetPropertyValue("request_orderlimit_group_entity_ids", value);
            }
        }

        [Column("request_orderlimit_group_name"), JsonProperty("request_orderlimit_group_name")]
        public string request_orderlimit_group_name
        {
            get
            {
                // Same null-to-empty rule as the other properties: an unset name reads as
                // string.Empty.
                return GetPropertyValue<string>("request_orderlimit_group_name") ?? string.Empty;
            }
            set
            {
                SetPropertyValue("request_orderlimit_group_name", value);
            }
        }

        [Column("request_orderlimit_group_table_name"), JsonProperty("request_orderlimit_group_table_name")]
        public string request_orderlimit_group_table_name
        {
            get
            {
                return GetPropertyValue<string>("request_orderlimit_group_table_name") ?? string.Empty;
            }
            set
            {
                SetPropertyValue("request_orderlimit_group_table_name", value);
            }
        }
    }
}
