using System.Globalization;

namespace ALVITIA
{
    public static class StringFormatExtensions
    {
        /// <summary>
        /// The text with its {0}, {1}, ... placeholders filled in (invariant culture).
        /// </summary>
        public static string Format(this string format, params object[] args) => string.Format(CultureInfo.InvariantCulture, format, args);
    }
}
