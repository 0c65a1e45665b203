/*
 * Maps a list_type_validator row that holds a regular expression and an indexed title, and tests
 * input strings against that expression. Matches is the only behaviour beyond column access.
 */
using System.Text.RegularExpressions;
using ALVITIA.Standard.Attributes;
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Standard;
using Newtonsoft.Json;

namespace ALVITIA.Models
{
    [Table("list_type_validator")]
    public sealed class ListTypeValidatorModel : Model<ListTypeValidatorTable>
    {
        public ListTypeValidatorModel(ModelParameters parameters) : base(parameters)
        {
        }

        ListTypeValidatorModel() : base( new ModelParameters { Mode = ModelCreationMode.Invalid } )
        {
        }

        [JsonConstructor]
        ListTypeValidatorModel(
            [JsonProperty("server_id")] ServerIdentifier server_id,
            [JsonProperty("id")] RowIdentifier id )
            : base( new ModelParameters { Mode = ModelCreationMode.Existing, server_id = server_id, id = id } )
        {
        }

        [Column( "type_validator_regex" )]
        [JsonProperty( "type_validator_regex" )]
        public string type_validator_regex
        {
            get { return GetPropertyValue<string>( NameOf.type_validator_regex ) ?? string.Empty; }
            set { SetPropertyValue( NameOf.type_validator_regex, value ); }
        }
        [Column( "type_validator_title" )]
        [JsonProperty( "type_validator_title" )]
        [Indexed]
        public string type_validator_title
        {
            get { return GetPropertyValue<string>( NameOf.type_validator_title ) ?? string.Empty; }
            set { SetPropertyValue( NameOf.type_validator_title, value ); }
        }

        /// <summary>
        /// Regex.IsMatch succeeds when the pattern matches anywhere in the input unless the pattern
        /// is anchored, so the pattern \d+ accepts ab12. A null input is tested as an empty string,
        /// and an empty pattern matches every input. A malformed pattern makes Regex throw
        /// ArgumentException.
        /// </summary>
        public bool Matches( string value )
        {
            return Regex.IsMatch( value ?? string.Empty, type_validator_regex ?? string.Empty );
        }

    }
}
