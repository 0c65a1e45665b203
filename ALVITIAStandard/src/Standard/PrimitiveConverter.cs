using System.Globalization;

namespace ALVITIA.Standard
{
    /// <summary>
    /// Converts primitive values (numbers, bool, char, enums, string, DateTime, Guid) to and from
    /// their culture-invariant text.
    /// </summary>
    public static class PrimitiveConverter
    {
        public static string ToString(object value)
        {
            switch (value)
            {
                case null: return null;
                case string s: return s;
                case bool b: return b ? "true" : "false";
                case DateTime dt: return dt.ToString("o", CultureInfo.InvariantCulture);
                case double d: return d.ToString("R", CultureInfo.InvariantCulture);
                case float f: return f.ToString("R", CultureInfo.InvariantCulture);
                case IFormattable formattable: return formattable.ToString(null, CultureInfo.InvariantCulture);
                default: return value.ToString();
            }
        }

        /// <summary>
        /// Parses the text as the given type; throws FormatException when it does not parse.
        /// </summary>
        public static object FromString(Type type, string text)
        {
            if (FromString(type, text, out var value))
            {
                return value;
            }
            throw new FormatException($"Cannot convert \"{text}\" to {type?.FullName}");
        }

        /// <summary>Parses the text as T; throws FormatException when it does not parse.</summary>
        public static T FromString<T>(string text) => (T)FromString(typeof(T), text);

        public static bool FromString(Type type, string text, out object value)
        {
            value = null;
            if (type == null)
            {
                return false;
            }
            var underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null)
            {
                if (string.IsNullOrEmpty(text))
                {
                    return true;
                }
                type = underlying;
            }
            if (type == typeof(string) || type == typeof(object))
            {
                value = text;
                return true;
            }
            if (text == null)
            {
                return false;
            }
            text = text.Trim();
            try
            {
                if (type.IsEnum)
                {
                    return Enum.TryParse(type, text, true, out value);
                }
                if (type == typeof(bool))
                {
                    if (bool.TryParse(text, out var b)) { value = b; return true; }
                    if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var l)) { value = l != 0; return true; }
                    return false;
                }
                if (type == typeof(char))
                {
                    if (text.Length != 1) return false;
                    value = text[0];
                    return true;
                }
                if (type == typeof(Guid))
                {
                    if (!Guid.TryParse(text, out var g)) return false;
                    value = g;
                    return true;
                }
                if (type == typeof(DateTime))
                {
                    if (!DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var dt)) return false;
                    value = dt;
                    return true;
                }
                if (type == typeof(TimeSpan))
                {
                    if (!TimeSpan.TryParse(text, CultureInfo.InvariantCulture, out var ts)) return false;
                    value = ts;
                    return true;
                }
                if (type.IsPrimitive || type == typeof(decimal))
                {
                    value = Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
                    return true;
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is InvalidCastException)
            {
                value = null;
            }
            return false;
        }
    }
}
