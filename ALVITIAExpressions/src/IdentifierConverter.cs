/*
 * Serializes Identifier as its normalized string and rebuilds it through the constructor on read.
 */
using System;
using Newtonsoft.Json;

namespace ALVITIA.Expressions
{
    public class IdentifierConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(value is Identifier identifier ? identifier.Value : string.Empty);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A null token, or a value whose text is "False" as a JSON false reads, yields Empty.
            if (reader.Value == null || reader.Value.ToString() == "False")
                return Identifier.Empty;
            if (string.IsNullOrEmpty(reader.Value.ToString())) return Identifier.Empty;
            return new Identifier(reader.Value.ToString());
        }

        public override bool CanConvert(Type objectType)
        {
            // Only the exact Identifier type matches; Nullable<Identifier> does not.
            return objectType == typeof(Identifier);
        }
    }
}
