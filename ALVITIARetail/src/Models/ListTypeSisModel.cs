/*
 * Maps a list_type_sis row to a model with two string columns, name and type, stored through the
 * base property storage. Unlike the other models here, the class is not sealed and adds no
 * display-name overrides.
 */
using ALVITIA.Standard.Attributes;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using Newtonsoft.Json;

namespace ALVITIA.Models
{
    [Table("list_type_sis")]
    public class ListTypeSisModel : Model<ListTypeSisTable>
    {
		public ListTypeSisModel( ModelParameters parameters ) : base( parameters ) {}

        ListTypeSisModel() : base( new ModelParameters { Mode = ModelCreationMode.Invalid } ) {}

        [JsonConstructor]
        ListTypeSisModel( [JsonProperty( "server_id" )] ServerIdentifier server_id, [JsonProperty( "id" )] RowIdentifier id )
            : base( new ModelParameters { Mode = ModelCreationMode.Existing, server_id = server_id, id = id } ) {}
			
		/// <summary>
		/// Returns an empty string in place of a stored null; assignments, null included, are
		/// stored as given.
		/// </summary>
		[Column("type_sis_name")]
		[JsonProperty("type_sis_name")]
		public string type_sis_name
		{
			get { return GetPropertyValue<string>(NameOf.type_sis_name) ?? string.Empty; }
			set { SetPropertyValue(NameOf.type_sis_name, value); }
		}
			
		[Column("type_sis_type")]
		[JsonProperty("type_sis_type")]
		public string type_sis_type
		{
			get { return GetPropertyValue<string>(NameOf.type_sis_type) ?? string.Empty; }
			set { SetPropertyValue(NameOf.type_sis_type, value); }
		}
		
	}
}
