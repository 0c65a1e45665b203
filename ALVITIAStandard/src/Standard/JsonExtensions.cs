using Newtonsoft.Json;

namespace ALVITIA.Standard
{
    public static class JsonExtensions
    {
        /// <summary>
        /// The object as JSON; <paramref name="ignore_errors"/> leaves out what cannot be written
        /// (loops, failing getters) instead of throwing, for log output;
        /// <paramref name="ignore_null_values"/> leaves out properties that are null;
        /// <paramref name="pretty_print_for_debug"/> indents the text for a reader of the log.
        /// </summary>
        public static string ToJson(this object obj, bool indent = false, bool ignore_errors = false, bool ignore_null_values = false, bool pretty_print_for_debug = false)
        {
            var settings = new JsonSerializerSettings
            {
                Formatting = indent || pretty_print_for_debug ? Formatting.Indented : Formatting.None,
                NullValueHandling = ignore_null_values ? NullValueHandling.Ignore : NullValueHandling.Include,
            };
            if (ignore_errors)
            {
                settings.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
                settings.Error = (sender, args) => args.ErrorContext.Handled = true;
            }
            return JsonConvert.SerializeObject(obj, settings);
        }

        /// <summary>
        /// The object as indented JSON for a reader (admin dialogs, logs); what cannot be written
        /// is left out.
        /// </summary>
        public static string AsJson(this object obj) => obj.ToJson(indent: true, ignore_errors: true);

        /// <summary>
        /// The object that the JSON text describes (default for empty text);
        /// <paramref name="ignore_max_depth"/> reads nesting of any depth (deep survey trees)
        /// instead of stopping at Json.NET's limit of 64 levels; without
        /// <paramref name="throw_on_error"/>, text that cannot be read gives default (logged).
        /// </summary>
        public static T FromJson<T>(this string json, bool ignore_max_depth = false, bool throw_on_error = true)
        {
            if (string.IsNullOrEmpty(json))
            {
                return default;
            }
            try
            {
                return ignore_max_depth
                    ? JsonConvert.DeserializeObject<T>(json, new JsonSerializerSettings { MaxDepth = null })
                    : JsonConvert.DeserializeObject<T>(json);
            }
            catch (JsonException ex) when (!throw_on_error)
            {
                Log.Warning($"JSON for {typeof(T).Name} unreadable: {ex.Message}");
                return default;
            }
        }
    }
}
