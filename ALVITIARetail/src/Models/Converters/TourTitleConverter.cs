/*
 * Newtonsoft.Json converter that stores a TourTitle as its plain text string and rebuilds it from
 * that string.
 */
using Newtonsoft.Json;
using System;

namespace ALVITIA.Models.Converters
{
    public class TourTitleConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(((TourTitle)value).Text);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A null, empty or whitespace-only JSON value reads as TourTitle.Default instead of as
            // a title with blank text.
            if (reader.Value == null || string.IsNullOrWhiteSpace(reader.Value.ToString()))
                return TourTitle.Default;

            return new TourTitle(reader.Value.ToString());
        }

        public override bool CanConvert(Type objectType)
        {
            // Only the exact TourTitle type is claimed; subclasses are not.
            return objectType == typeof(TourTitle);
        }
    }
}
