using System.Text;

namespace ALVITIA.Standard
{
    public static class TextExtensions
    {
        /// <summary>
        /// Null for a null or empty text, else the text.
        /// </summary>
        public static string NullIfEmpty(this string text) => string.IsNullOrEmpty(text) ? null : text;

        /// <summary>
        /// The text, or the replacement when the text is null or empty.
        /// </summary>
        public static string IfEmpty(this string text, string replacement) => string.IsNullOrEmpty(text) ? replacement : text;

        /// <summary>
        /// Whether the text contains any of the parts (ordinal, case-sensitive).
        /// </summary>
        public static bool ContainsAny(this string text, params string[] parts) => text != null && parts.Any(p => text.Contains(p));

        /// <summary>
        /// Whether the text starts with any of the prefixes (ordinal, case-sensitive).
        /// </summary>
        public static bool StartsWithAny(this string text, params string[] prefixes) => text != null && prefixes.Any(p => text.StartsWith(p, StringComparison.Ordinal));

        /// <summary>
        /// Whether the text ends with any of the suffixes (ordinal, case-sensitive).
        /// </summary>
        public static bool EndsWithAny(this string text, params string[] suffixes) => text != null && suffixes.Any(p => text.EndsWith(p, StringComparison.Ordinal));

        /// <summary>
        /// The text with the prefix replaced when it starts with it.
        /// </summary>
        public static string ReplaceStart(this string text, string prefix, string replacement)
        {
            return !string.IsNullOrEmpty(prefix) && text != null && text.StartsWith(prefix, StringComparison.Ordinal)
                ? replacement + text.Substring(prefix.Length)
                : text;
        }

        /// <summary>
        /// The text with the suffix replaced when it ends with it.
        /// </summary>
        public static string ReplaceEnd(this string text, string suffix, string replacement)
        {
            return !string.IsNullOrEmpty(suffix) && text != null && text.EndsWith(suffix, StringComparison.Ordinal)
                ? text.Substring(0, text.Length - suffix.Length) + replacement
                : text;
        }

        public static string UppercaseFirst(this string text)
        {
            return string.IsNullOrEmpty(text) ? text : char.ToUpperInvariant(text[0]) + text.Substring(1);
        }

        public static bool EqualsWithIgnoreCase(this string text, string other)
        {
            return string.Equals(text, other, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Only the digits of the text.
        /// </summary>
        public static string ToNumericOnly(this string text)
        {
            return new string((text ?? string.Empty).Where(char.IsDigit).ToArray());
        }

        /// <summary>
        /// Only the letters and digits of the text, and what the flags keep.
        /// </summary>
        public static string ToAlphaNumericOnly(this string text, ALVITIA.StringExtensions.AlphaNumericFlags flags = ALVITIA.StringExtensions.AlphaNumericFlags.None)
        {
            return new string((text ?? string.Empty).Where(c => char.IsLetterOrDigit(c)
                || (flags.HasFlag(ALVITIA.StringExtensions.AlphaNumericFlags.WhiteSpace) && char.IsWhiteSpace(c))
                || (flags.HasFlag(ALVITIA.StringExtensions.AlphaNumericFlags.MinusDash) && (c == '-' || c == '_'))).ToArray());
        }

        /// <summary>
        /// The text with letters and digits of any script, printable ASCII, line breaks and tabs
        /// kept, and every other character (controls, symbols outside ASCII) left out.
        /// </summary>
        public static string ToUnicodeLettersAndAscii(this string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            var sb = new StringBuilder(text.Length);
            foreach (var c in text)
            {
                if ((c >= ' ' && c <= '~') || c == '\n' || c == '\r' || c == '\t' || char.IsLetterOrDigit(c))
                    sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Appends "key=value" (both URL-encoded), with "&amp;" before it when the builder holds
        /// text already.
        /// </summary>
        public static StringBuilder AppendUrlEncoded(this StringBuilder sb, string key, string value)
        {
            if (sb.Length > 0)
                sb.Append('&');
            sb.Append(Uri.EscapeDataString(key ?? string.Empty));
            sb.Append('=');
            sb.Append(Uri.EscapeDataString(value ?? string.Empty));
            return sb;
        }

        public static string ToHexString(this byte[] bytes)
        {
            return Convert.ToHexString(bytes ?? Array.Empty<byte>()).ToLowerInvariant();
        }

        public static string ToStringUpper(this Guid guid) => guid.ToString().ToUpperInvariant();
    }
}
