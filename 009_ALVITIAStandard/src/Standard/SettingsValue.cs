using System.Globalization;

namespace ALVITIA.Standard
{
    /// <summary>
    /// The value of a setting: a bool, number or text, converted to the type the caller casts to
    /// (text is parsed; a missing value gives false, 0 or null).
    /// </summary>
    public readonly struct SettingsValue : IEquatable<SettingsValue>
    {
        public SettingsValue(object value)
        {
            Value = value;
        }

        /// <summary>
        /// The stored bool, long, double or string; null when there is none.
        /// </summary>
        public object Value { get; }

        public bool HasValue => Value != null;

        public static implicit operator SettingsValue(bool value) => new SettingsValue(value);
        public static implicit operator SettingsValue(int value) => new SettingsValue((long)value);
        public static implicit operator SettingsValue(uint value) => new SettingsValue((long)value);
        public static implicit operator SettingsValue(long value) => new SettingsValue(value);
        public static implicit operator SettingsValue(double value) => new SettingsValue(value);
        public static implicit operator SettingsValue(string value) => new SettingsValue(value);

        public static implicit operator bool(SettingsValue value)
        {
            switch (value.Value)
            {
                case null: return false;
                case bool b: return b;
                case string s: return bool.TryParse(s, out var b2) ? b2 : (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) && d != 0);
                default: return Convert.ToDouble(value.Value, CultureInfo.InvariantCulture) != 0;
            }
        }

        public static explicit operator double(SettingsValue value)
        {
            switch (value.Value)
            {
                case null: return 0;
                case bool b: return b ? 1 : 0;
                case string s: return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0;
                default: return Convert.ToDouble(value.Value, CultureInfo.InvariantCulture);
            }
        }

        public static explicit operator long(SettingsValue value)
        {
            switch (value.Value)
            {
                case long l: return l;
                case string s when long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var l2): return l2;
                default: return (long)Math.Round((double)value);
            }
        }

        public static explicit operator int(SettingsValue value) => (int)(long)value;
        public static explicit operator uint(SettingsValue value) => (uint)(long)value;

        public static explicit operator string(SettingsValue value)
        {
            switch (value.Value)
            {
                case null: return null;
                case bool b: return b ? "true" : "false";
                case double d: return d.ToString("R", CultureInfo.InvariantCulture);
                default: return Convert.ToString(value.Value, CultureInfo.InvariantCulture);
            }
        }

        public bool Equals(SettingsValue other) => Equals(Value, other.Value);
        public override bool Equals(object obj) => obj is SettingsValue other && Equals(other);
        public override int GetHashCode() => Value?.GetHashCode() ?? 0;

        public override string ToString() => (string)this ?? string.Empty;
    }
}
