using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using Newtonsoft.Json;

namespace ALVITIA.Models
{
    /// <summary>
    ///     Model "list_type_postool_layout".
    /// </summary>
    [Table("list_type_postool_layout")]
    public sealed class ListTypePostoolLayoutModel : Model<ListTypePostoolLayoutTable>
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="ListTypePostoolLayoutModel" /> class.
        /// </summary>
        /// <param name="parameters">The model creation parameters.</param>
        public ListTypePostoolLayoutModel(ModelParameters parameters) : base(parameters)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="ListTypePostoolLayoutModel" /> class.
        /// </summary>
        private ListTypePostoolLayoutModel() : base(new ModelParameters())
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="ListTypePostoolLayoutModel" /> class.
        /// </summary>
        /// <param name="server_id">The server identifier.</param>
        /// <param name="id">The row identifier.</param>
        [JsonConstructor]
        private ListTypePostoolLayoutModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id)
            : base(new ModelParameters { Mode = ModelCreationMode.Deserialized, server_id = server_id, id = id })
        {
        }
        // Persisted properties

        /// <summary>
        ///     The value of the persisted property "type_postool_layout_key" with default value: "".
        /// </summary>
        [Column("type_postool_layout_key")]
        [JsonProperty("type_postool_layout_key")]
        public string type_postool_layout_key
        {
            // As with the other string columns, a missing value reads as "" rather than null.
            get => base.GetPropertyValue<string>(3238933422582644433) ?? string.Empty; // FNV-1a of string 'type_postool_layout_key' //
            set => base.SetPropertyValue(3238933422582644433, value); // FNV-1a of string 'type_postool_layout_key' //
        }

        /// <summary>
        ///     The value of the persisted property "type_postool_layout_name" with default value: "".
        /// </summary>
        [Column("type_postool_layout_name")]
        [JsonProperty("type_postool_layout_name")]
        public string type_postool_layout_name
        {
            // The negative hash goes through the same unchecked cast pattern as in
            // ListTypePostoolModel; getter and setter must use the same number.
            get => base.GetPropertyValue<string>(unchecked((PropertyNameHash)(-5445597867255459804))) ?? string.Empty; // FNV-1a of string 'type_postool_layout_name' //
            set => base.SetPropertyValue((PropertyNameHash)(-5445597867255459804), value); // FNV-1a of string 'type_postool_layout_name' //
        }
        /// <summary>
        /// The long and short names are both just the layout name; a layout with no name shows as
        /// an empty string.
        /// </summary>
        protected override string _getDisplayNameLong()
        {
            return this.type_postool_layout_name ?? string.Empty;
        }
        protected override string _getDisplayNameShort()
        {
            return this.type_postool_layout_name ?? string.Empty;
        }
    }
}
