/*
 * Models a user_role row bound to UserRoleTable. It exposes the key and the title as string
 * properties, both stored through the base GetPropertyValue and SetPropertyValue slots. Three
 * constructors cover creation from ModelParameters, a parameterless Default-mode instance and JSON
 * deserialization.
 */
using Newtonsoft.Json;
using ALVITIA.Standard.Attributes;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;


namespace ALVITIA.Models
{
    // tbl_table = user_role

    [Table("user_role")]
    public sealed class UserRoleModel : Model<UserRoleTable>
    {
        public UserRoleModel (ModelParameters parameters) : base(parameters)
        { }

        private UserRoleModel () : base(new ModelParameters() { Mode = ModelCreationMode.Default })
        { }
        
        /// <summary>
        /// Json.NET calls this constructor when deserializing. It takes server_id and id from the
        /// JSON and builds the model in New mode.
        /// </summary>
        [JsonConstructor]
        private UserRoleModel (
            [JsonProperty] ServerIdentifier server_id,
            [JsonProperty] RowIdentifier id) : 
        base(new ModelParameters() { Mode = ModelCreationMode.New, server_id = server_id, id = id })
        { }

        /// <summary>user_role_key</summary>
        [Column("user_role_key")]
        [JsonProperty("user_role_key")]

        public string user_role_key
        {
            // A null stored value reads back as an empty string. The getter and the setter share
            // the same numeric key.
            get => this.GetPropertyValue<string>(-756153242606391669) ?? string.Empty;
            set => this.SetPropertyValue(-756153242606391669, value);
        }
        
        /// <summary>user_role_title</summary>
        [Column("user_role_title")]
        [JsonProperty("user_role_title")]

        public string user_role_title
        {
            get => this.GetPropertyValue<string>(5915663019519209779) ?? string.Empty;
            set => this.SetPropertyValue(5915663019519209779, value);
        }
    }
}
