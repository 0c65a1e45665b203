/*
 * Models an smt_request row that holds one string column, kept in the base Model's keyed property
 * store. The private constructors give new-item creation and Json deserialisation of existing rows
 * the same entry points as the other models.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.Standard.JsonConverters;
using Newtonsoft.Json;
using Markdig;
using NdefLibrary.Ndef;

namespace ALVITIA.Models
{
    [TableAttribute("smt_request")]
    public class SmtRequestModel : Model<SmtRequestTable>
    {
        public SmtRequestModel(ModelParameters parameters) : base(parameters)
        {
        }
        private SmtRequestModel() : base(new ModelParameters { Mode = ModelCreationMode.NewItem })
        {}
        [JsonConstructor]
        private SmtRequestModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id) : base(new ModelParameters { Mode = ModelCreationMode.ExistingItem, server_id = server_id, id = id })
        {
        }

        [ColumnAttribute("smt_request_delivery_note_file_guid")]
        [JsonProperty("smt_request_delivery_note_file_guid")]
        public string smt_request_delivery_note_file_guid
        {
            // A null stored value is read back as an empty string, so callers need no null check.
            // The setter stores whatever it is given, including null.
            get => GetPropertyValue<string>(-6409344234965293738) ?? string.Empty;
            set => SetPropertyValue(-6409344234965293738, value);
        }
    }
}
