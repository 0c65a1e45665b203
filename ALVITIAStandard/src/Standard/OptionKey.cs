using System.Globalization;

namespace ALVITIA.Standard
{
    /// <summary>
    /// The key of a choice in a select box: a text, often a row id written out. Casts turn it into
    /// the id or number it holds (0 where it holds none).
    /// </summary>
    public readonly struct OptionKey : IEquatable<OptionKey>
    {
        public static readonly OptionKey Empty = default;

        private readonly string _value;

        public OptionKey(string value)
        {
            _value = value;
        }

        public string Value => _value ?? string.Empty;

        public bool IsEmpty => string.IsNullOrEmpty(_value);

        public static implicit operator OptionKey(string value) => new OptionKey(value);
        public static implicit operator OptionKey(long value) => new OptionKey(value.ToString(CultureInfo.InvariantCulture));
        public static implicit operator OptionKey(RowIdentifier value) => (OptionKey)(long)value;

        public static implicit operator string(OptionKey key) => key.Value;
        public static explicit operator long(OptionKey key) => long.TryParse(key.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : 0;
        public static explicit operator int(OptionKey key) => (int)(long)key;
        public static explicit operator uint(OptionKey key) => (uint)(long)key;
        public static explicit operator RowIdentifier(OptionKey key) => (RowIdentifier)(long)key;

        public bool Equals(OptionKey other) => string.Equals(Value, other.Value, StringComparison.Ordinal);
        public override bool Equals(object obj) => obj is OptionKey other && Equals(other);
        public override int GetHashCode() => Value.GetHashCode();
        public static bool operator ==(OptionKey a, OptionKey b) => a.Equals(b);
        public static bool operator !=(OptionKey a, OptionKey b) => !a.Equals(b);

        public override string ToString() => Value;
    }
}
