using System.Collections.Immutable;

namespace ALVITIA.Framework
{
    /// <summary>
    /// A full hour of the day, 0 to 24 (24 is the end of the day).
    /// </summary>
    public struct Fullhour : IEquatable<Fullhour>
    {
        public static readonly ImmutableArray<Fullhour> All = Enumerable.Range(0, 25).Select(i => new Fullhour { Value = i }).ToImmutableArray();

        public int Value { get; set; }

        /// <summary>
        /// The half hour this hour starts with, and the one it ends with.
        /// </summary>
        public Halfhour FirstHalf => new Halfhour { Value = Value * 2 };
        public Halfhour SecondHalf => new Halfhour { Value = Value * 2 + 1 };

        /// <summary>
        /// "08:00"; on a 12-hour clock (not German) "8 AM".
        /// </summary>
        public string FormatLocal(Wrapper wrapper, bool is_24_hours)
        {
            if (is_24_hours || wrapper.GetLanguage() == "DE")
                return $"{Value:00}:00";
            var hour = Value % 12 == 0 ? 12 : Value % 12;
            return Value % 24 < 12 ? $"{hour} AM" : $"{hour} PM";
        }

        public bool Equals(Fullhour other) => Value == other.Value;
        public override bool Equals(object obj) => obj is Fullhour other && Equals(other);
        public override int GetHashCode() => Value;
        public override string ToString() => Value.ToString();
    }
}
