using System.Globalization;
using Newtonsoft.Json;

namespace ALVITIA.Standard.JsonConverters
{
    /// <summary>
    /// Reads a number the way servers send it: a JSON number, a numeric string (a decimal comma
    /// taken as a point) or a bool; null or an empty string give 0, or null for a nullable
    /// property. Writes a JSON number. The property may be of the number type, a string holding the
    /// number, or an enum over it (e.g. <see cref="RowIdentifier"/>).
    /// </summary>
    public abstract class NumberConverter<T> : JsonConverter where T : struct
    {
        protected virtual bool IsNullable => false;

        public override bool CanConvert(Type objectType)
        {
            var type = Nullable.GetUnderlyingType(objectType) ?? objectType;
            return type == typeof(T) || (type.IsEnum && Enum.GetUnderlyingType(type) == typeof(T)) || type == typeof(string);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var number = ReadNumber(reader);
            if (objectType == typeof(string))
                return number.HasValue ? Convert.ToString(number.Value, CultureInfo.InvariantCulture) : null;

            var nullable = Nullable.GetUnderlyingType(objectType) != null || IsNullable;
            if (number == null)
                return nullable ? null : _box(objectType, default(T));
            return _box(objectType, number.Value);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }
            if (value is string text)
            {
                if (_tryParse(text, out var parsed))
                    writer.WriteValue(parsed);
                else
                    writer.WriteNull();
                return;
            }
            writer.WriteValue(value.GetType().IsEnum ? Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture) : value);
        }

        /// <summary>
        /// The number at the reader, or null for null and an empty string.
        /// </summary>
        protected static T? ReadNumber(JsonReader reader)
        {
            switch (reader.TokenType)
            {
                case JsonToken.Null:
                case JsonToken.Undefined:
                    return null;
                case JsonToken.Integer:
                case JsonToken.Float:
                    return (T)Convert.ChangeType(reader.Value, typeof(T), CultureInfo.InvariantCulture);
                case JsonToken.Boolean:
                    return (T)Convert.ChangeType((bool)reader.Value ? 1 : 0, typeof(T), CultureInfo.InvariantCulture);
                case JsonToken.String:
                    var text = ((string)reader.Value).Trim();
                    if (text.Length == 0)
                        return null;
                    if (_tryParse(text, out var parsed))
                        return parsed;
                    throw new JsonSerializationException($"Not a number: '{text}' (path {reader.Path})");
                default:
                    throw new JsonSerializationException($"Unexpected token {reader.TokenType} for a number (path {reader.Path})");
            }
        }

        private static bool _tryParse(string text, out T value)
        {
            value = default;
            if (!decimal.TryParse(text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
            {
                if (!double.TryParse(text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var d))
                    return false;
                value = (T)Convert.ChangeType(d, typeof(T), CultureInfo.InvariantCulture);
                return true;
            }
            value = (T)Convert.ChangeType(number, typeof(T), CultureInfo.InvariantCulture);
            return true;
        }

        private static object _box(Type objectType, T number)
        {
            var type = Nullable.GetUnderlyingType(objectType) ?? objectType;
            return type.IsEnum ? Enum.ToObject(type, number) : number;
        }
    }
}
