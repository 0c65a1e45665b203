using Newtonsoft.Json;

namespace ALVITIA.Standard.JsonConverters
{
    /// <summary>
    /// Writes a <see cref="UnixTimestamp"/> written out as "yyyy-MM-dd HH:mm:ss" in UTC (the null
    /// time as null); reads what <see cref="UnixTimestampConverter"/> reads.
    /// </summary>
    public class UnixTimestampWrittenOutConverter : UnixTimestampConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null || ((UnixTimestamp)value).IsNull())
                writer.WriteNull();
            else
                writer.WriteValue(((UnixTimestamp)value).FormatInternational(localtime: false));
        }
    }
}
