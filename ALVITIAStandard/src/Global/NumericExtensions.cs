using System.Globalization;

/// <summary>
/// Numbers read from text the way the app stores them (invariant culture, a decimal comma taken
/// as a point), and small numeric helpers.
/// </summary>
public static class NumericExtensions
{
    public static long ToLong(this string text, long default_value = 0)
    {
        if (long.TryParse(text?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value))
            return value;
        return double.TryParse(text?.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) && d >= long.MinValue && d <= long.MaxValue
            ? (long)d
            : default_value;
    }

    public static int ToInteger(this string text, int default_value = 0)
    {
        var value = ToLong(text, default_value);
        return value >= int.MinValue && value <= int.MaxValue ? (int)value : default_value;
    }

    public static uint ToIntegerUnsigned(this string text, uint default_value = 0)
    {
        var value = ToLong(text, default_value);
        return value >= 0 && value <= uint.MaxValue ? (uint)value : default_value;
    }

    public static ulong ToLongUnsigned(this string text, ulong default_value = 0)
    {
        return ulong.TryParse(text?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : default_value;
    }

    public static double ToDouble(this string text, double default_value = 0)
    {
        return double.TryParse(text?.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : default_value;
    }

    public static float ToFloat(this string text, float default_value = 0)
    {
        return (float)ToDouble(text, default_value);
    }

    /// <summary>
    /// Null for an empty text and for "0".
    /// </summary>
    public static string NullIfZero(this string text)
    {
        return string.IsNullOrEmpty(text) || text.Trim() == "0" ? null : text;
    }

    public static long? NullIfZero(this long value) => value == 0 ? null : value;
    public static int? NullIfZero(this int value) => value == 0 ? null : value;
    public static uint? NullIfZero(this uint value) => value == 0 ? null : value;
    public static double? NullIfZero(this double value) => value == 0 ? null : value;

    public static T Clamp<T>(this T value, T min, T max) where T : IComparable<T>
    {
        if (value.CompareTo(min) < 0)
            return min;
        return value.CompareTo(max) > 0 ? max : value;
    }

    public static string ToInvariantString(this int value) => value.ToString(CultureInfo.InvariantCulture);
    public static string ToInvariantString(this long value) => value.ToString(CultureInfo.InvariantCulture);
    public static string ToInvariantString(this double value) => value.ToString(CultureInfo.InvariantCulture);

    /// <summary>
    /// Adds the comma-separated numbers of the text to the list (parts that are no number are left
    /// out).
    /// </summary>
    public static void FastConvertToLongsAndAddToList(this string text, ICollection<long> list)
    {
        if (string.IsNullOrEmpty(text))
            return;
        foreach (var part in text.Split(','))
            if (long.TryParse(part, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value))
                list.Add(value);
    }

    /// <summary>
    /// The same for the comma separated ASCII digits of a received frame, without making a string.
    /// </summary>
    public static void FastConvertToLongsAndAddToList(this ReadOnlySpan<byte> text, ICollection<long> list)
    {
        long value = 0;
        var negative = false;
        var has_digits = false;
        foreach (var b in text)
        {
            if (b >= (byte)'0' && b <= (byte)'9')
            {
                value = value * 10 + (b - (byte)'0');
                has_digits = true;
            }
            else if (b == (byte)'-' && !has_digits)
            {
                negative = true;
            }
            else if (b == (byte)',')
            {
                if (has_digits)
                    list.Add(negative ? -value : value);
                value = 0;
                negative = false;
                has_digits = false;
            }
        }
        if (has_digits)
            list.Add(negative ? -value : value);
    }

    /// <summary>
    /// The number the text holds, else a hash of the text that stays the same between runs.
    /// </summary>
    public static int ParseStringOrGetHashcode(this string text)
    {
        if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value))
            return value;
        unchecked
        {
            var hash = 17;
            foreach (var c in text ?? string.Empty)
                hash = hash * 31 + c;
            return hash;
        }
    }

    public static long NextLong(this Random random)
    {
        var bytes = new byte[8];
        random.NextBytes(bytes);
        return BitConverter.ToInt64(bytes, 0) & long.MaxValue;
    }

    /// <summary>
    /// A random number from min_value (included) to max_value (excluded).
    /// </summary>
    public static long NextLong(this Random random, long min_value, long max_value) => random.NextInt64(min_value, max_value);
}
