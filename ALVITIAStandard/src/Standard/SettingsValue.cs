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
            Raw = value;
        }

        /// <summary>
        /// The stored bool, long, double or string; null when there is none.
        /// </summary>
        public object Raw { get; }

        /// <summary>
        /// The value as text (what the string conversion gives).
        /// </summary>
        public string Value => (string)this;

        public bool HasValue => Raw != null;

        public static implicit operator SettingsValue(bool value) => new SettingsValue(value);
        public static implicit operator SettingsValue(int value) => new SettingsValue((long)value);
        public static implicit operator SettingsValue(uint value) => new SettingsValue((long)value);
        public static implicit operator SettingsValue(long value) => new SettingsValue(value);
        public static implicit operator SettingsValue(double value) => new SettingsValue(value);
        public static implicit operator SettingsValue(string value) => new SettingsValue(value);
        public static explicit operator SettingsValue(ServerIdentifier value) => new SettingsValue((long)value);
        public static explicit operator SettingsValue(RowIdentifier value) => new SettingsValue((long)value);
        public static implicit operator ServerIdentifier(SettingsValue value) => (ServerIdentifier)(long)value;
        public static implicit operator RowIdentifier(SettingsValue value) => (RowIdentifier)(long)value;

        /// <summary>
        /// Compares the value as text: a stored 1 equals "1".
        /// </summary>
        public static bool operator ==(SettingsValue a, string b) => (string)a == b;
        public static bool operator !=(SettingsValue a, string b) => (string)a != b;

        public static implicit operator bool(SettingsValue value)
        {
            switch (value.Raw)
            {
                case null: return false;
                case bool b: return b;
                case string s: return bool.TryParse(s, out var b2) ? b2 : (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) && d != 0);
                default: return Convert.ToDouble(value.Raw, CultureInfo.InvariantCulture) != 0;
            }
        }

        public static explicit operator double(SettingsValue value)
        {
            switch (value.Raw)
            {
                case null: return 0;
                case bool b: return b ? 1 : 0;
                case string s: return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0;
                default: return Convert.ToDouble(value.Raw, CultureInfo.InvariantCulture);
            }
        }

        public static explicit operator long(SettingsValue value)
        {
            switch (value.Raw)
            {
                case long l: return l;
                case string s when long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var l2): return l2;
                default: return (long)Math.Round((double)value);
            }
        }

        public static implicit operator int(SettingsValue value) => (int)(long)value;
        public static explicit operator uint(SettingsValue value) => (uint)(long)value;

        /// <summary>
        /// A missing value reads as the empty string: callers split or parse the text at once.
        /// </summary>
        public static implicit operator string(SettingsValue value)
        {
            switch (value.Raw)
            {
                case null: return string.Empty;
                case bool b: return b ? "true" : "false";
                case double d: return d.ToString("R", CultureInfo.InvariantCulture);
                default: return Convert.ToString(value.Raw, CultureInfo.InvariantCulture);
            }
        }

        public bool Equals(SettingsValue other) => Equals(Raw, other.Raw);
        public override bool Equals(object obj) => obj is SettingsValue other && Equals(other);
        public override int GetHashCode() => Raw?.GetHashCode() ?? 0;

        public override string ToString() => (string)this ?? string.Empty;
    }
}
