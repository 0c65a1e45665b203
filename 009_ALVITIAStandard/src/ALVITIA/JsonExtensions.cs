using Newtonsoft.Json;

namespace ALVITIA
{
    public static class JsonExtensions
    {
        /// <summary>
        /// The object as JSON; <paramref name="ignore_errors"/> leaves out what cannot be written
        /// (loops, failing getters) instead of throwing, for log output.
        /// </summary>
        public static string ToJson(this object obj, bool indent = false, bool ignore_errors = false)
        {
            var settings = new JsonSerializerSettings
            {
                Formatting = indent ? Formatting.Indented : Formatting.None,
            };
            if (ignore_errors)
            {
                settings.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
                settings.Error = (sender, args) => args.ErrorContext.Handled = true;
            }
            return JsonConvert.SerializeObject(obj, settings);
        }
    }
}
