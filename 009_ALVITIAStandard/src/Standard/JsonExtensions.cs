using Newtonsoft.Json;

namespace ALVITIA.Standard
{
    public static class JsonExtensions
    {
        /// <summary>
        /// The object as JSON; <paramref name="ignore_errors"/> leaves out what cannot be written
        /// (loops, failing getters) instead of throwing, for log output;
        /// <paramref name="ignore_null_values"/> leaves out properties that are null.
        /// </summary>
        public static string ToJson(this object obj, bool indent = false, bool ignore_errors = false, bool ignore_null_values = false)
        {
            var settings = new JsonSerializerSettings
            {
                Formatting = indent ? Formatting.Indented : Formatting.None,
                NullValueHandling = ignore_null_values ? NullValueHandling.Ignore : NullValueHandling.Include,
            };
            if (ignore_errors)
            {
                settings.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
                settings.Error = (sender, args) => args.ErrorContext.Handled = true;
            }
            return JsonConvert.SerializeObject(obj, settings);
        }

        public static T FromJson<T>(this string json)
        {
            return string.IsNullOrEmpty(json) ? default : JsonConvert.DeserializeObject<T>(json);
        }
    }
}
