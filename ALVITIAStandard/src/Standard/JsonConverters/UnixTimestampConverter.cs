using Newtonsoft.Json;

namespace ALVITIA.Standard.JsonConverters
{
    /// <summary>
    /// Writes a <see cref="UnixTimestamp"/> as its number of seconds; reads a number, a numeric
    /// string or a "yyyy-MM-dd HH:mm:ss" (UTC) string, null as the null time.
    /// </summary>
    public class UnixTimestampConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => objectType == typeof(UnixTimestamp) || objectType == typeof(UnixTimestamp?);

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
                writer.WriteNull();
            else
                writer.WriteValue(((UnixTimestamp)value).UnixTimeSeconds);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            switch (reader.TokenType)
            {
                case JsonToken.Null:
                    return objectType == typeof(UnixTimestamp?) ? null : UnixTimestamp.Epoch;
                case JsonToken.Integer:
                case JsonToken.Float:
                    return UnixTimestamp.FromUnixTimeSeconds(Convert.ToInt64(reader.Value));
                case JsonToken.Date:
                    if (reader.Value is DateTimeOffset offset)
                        return UnixTimestamp.FromDateTime(offset.UtcDateTime);
                    var date_time = (DateTime)reader.Value;
                    return UnixTimestamp.FromDateTime(date_time.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind(date_time, DateTimeKind.Utc) : date_time);
                case JsonToken.String:
                    if (UnixTimestamp.TryParse((string)reader.Value, out var result) || string.IsNullOrWhiteSpace((string)reader.Value))
                        return result;
                    throw new JsonSerializationException($"Not a time: '{reader.Value}'");
                default:
                    throw new JsonSerializationException($"Unexpected token {reader.TokenType} for a time");
            }
        }
    }
}
