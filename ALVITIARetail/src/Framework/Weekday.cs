using System.Collections.Immutable;

namespace ALVITIA.Framework
{
    /// <summary>
    /// A day of the week, Monday = 0 to Sunday = 6.
    /// </summary>
    public struct Weekday : IEquatable<Weekday>
    {
        public static readonly ImmutableArray<Weekday> All = Enumerable.Range(0, 7).Select(i => new Weekday { Value = i }).ToImmutableArray();

        public int Value { get; set; }

        /// <summary>
        /// The day's short name in the user's language ("#weekday short 0" is Monday's).
        /// </summary>
        public string TitleShort => ("#weekday short " + Value).Translate();

        public bool Equals(Weekday other) => Value == other.Value;
        public override bool Equals(object obj) => obj is Weekday other && Equals(other);
        public override int GetHashCode() => Value;
        public override string ToString() => Value.ToString();
    }
}
