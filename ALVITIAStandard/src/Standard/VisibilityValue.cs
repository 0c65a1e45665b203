using System.Collections.Immutable;

namespace ALVITIA.Standard
{
    /// <summary>
    /// The value of a visibility rule's condition: a comma-separated list of the accepted values
    /// (companies, roles, names, ids...). An empty list sets no condition and matches everything;
    /// otherwise a value matches when it is in the list, compared without regard to case.
    /// </summary>
    public readonly struct VisibilityValue : IEquatable<VisibilityValue>
    {
        private readonly ImmutableHashSet<string> _values;

        public VisibilityValue(string text)
        {
            Text = text ?? string.Empty;
            _values = Text.Split(',')
                .Select(v => v.Trim())
                .Where(v => v.Length != 0)
                .ToImmutableHashSet(StringComparer.OrdinalIgnoreCase);
        }

        public string Text { get; }

        public bool IsEmpty => _values == null || _values.Count == 0;

        public bool Match(string value) => IsEmpty || (value != null && _values.Contains(value.Trim()));

        public bool Match(RowIdentifier id) => Match(((long)id).ToString(System.Globalization.CultureInfo.InvariantCulture));

        /// <summary>
        /// True when any of the values is accepted.
        /// </summary>
        public bool Match(IEnumerable<string> values) => IsEmpty || (values != null && values.Any(Match));

        public bool Match(IEnumerable<RowIdentifier> ids) => IsEmpty || (ids != null && ids.Any(Match));

        public static implicit operator VisibilityValue(string text) => new VisibilityValue(text);

        public bool Equals(VisibilityValue other) => Text == other.Text;

        public override bool Equals(object obj) => obj is VisibilityValue other && Equals(other);

        public override int GetHashCode() => Text?.GetHashCode() ?? 0;

        public override string ToString() => Text ?? string.Empty;
    }
}
