/*
 * Models a staff_language row that holds only a label string, kept in the base Model's keyed
 * store. The public constructor takes the caller's parameters, and the private ones serve new
 * items and Json deserialisation of existing rows.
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
    [TableAttribute("staff_language")]
    public class StaffLanguageModel : Model<StaffLanguageTable>
    {
        public StaffLanguageModel(ModelParameters parameters) : base(parameters)
        {
        }
        private StaffLanguageModel() : base(new ModelParameters { Mode = ModelCreationMode.NewItem })
        {}
        [JsonConstructor]
        private StaffLanguageModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id) : base(new ModelParameters { Mode = ModelCreationMode.ExistingItem, server_id = server_id, id = id })
        {
        }

        [ColumnAttribute("staff_language_label")]
        [JsonProperty("staff_language_label")]
        public string staff_language_label
        {
            // An unset or null label reads as an empty string rather than null.
            get => GetPropertyValue<string>(8810359830866244735) ?? string.Empty;
            set => SetPropertyValue(8810359830866244735, value);
        }
    }
}
