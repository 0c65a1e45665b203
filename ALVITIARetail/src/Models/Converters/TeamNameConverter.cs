/*
 * Lets Newtonsoft.Json write a TeamName as a bare JSON string holding its Name, and read such a
 * string back into a TeamName.
 */
using Newtonsoft.Json;
using System;

namespace ALVITIA.Models.Converters
{
    /// <summary>
    /// Converts the team name into a JSON string enaboling Newtonsoft.Json to handle the class correctly.
    /// </summary>
    public class TeamNameConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(((TeamName)value).Name);
        }

        public override object ReadJson(JsonReader reader, Type objectType,
                                        object existingValue, JsonSerializer serializer)
        {
            // A JSON null, an empty string or a whitespace-only string gives TeamName.Default, not
            // a TeamName built from that text.
            if (reader.Value == null || String.IsNullOrWhiteSpace(reader.Value.ToString()))
            {
                return TeamName.Default;
            }

            return new TeamName(reader.Value.ToString());
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(TeamName);
        }
    }
}
