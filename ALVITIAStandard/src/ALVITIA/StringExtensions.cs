namespace ALVITIA
{
    /// <summary>
    /// Text helpers called by class name; the extension methods themselves are in
    /// <see cref="ALVITIA.Standard.TextExtensions"/>.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// What <see cref="ALVITIA.Standard.TextExtensions.ToAlphaNumericOnly"/> keeps besides letters
        /// and digits.
        /// </summary>
        [Flags]
        public enum AlphaNumericFlags
        {
            None = 0,
            WhiteSpace = 1,
            MinusDash = 2,
        }

        public static string ToNumericOnly(string text) => ALVITIA.Standard.TextExtensions.ToNumericOnly(text);

        public static T FromJson<T>(string json) => ALVITIA.Standard.JsonExtensions.FromJson<T>(json);
    }
}
