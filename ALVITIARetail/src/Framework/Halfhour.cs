using System.Collections.Immutable;

namespace ALVITIA.Framework
{
    /// <summary>
    /// A half hour of the day, 0 (00:00 to 00:30) to 47 (23:30 to 24:00); 48 is the end of the day.
    /// </summary>
    public struct Halfhour : IEquatable<Halfhour>
    {
        public static readonly ImmutableArray<Halfhour> All = Enumerable.Range(0, 48).Select(i => new Halfhour { Value = i }).ToImmutableArray();

        public int Value { get; set; }

        public Halfhour Next => new Halfhour { Value = Value + 1 };

        /// <summary>
        /// The full hour the half hour lies in.
        /// </summary>
        public Fullhour FullHour => new Fullhour { Value = Value / 2 };

        /// <summary>
        /// The start of the half hour, "08:30" (German) or "8:30 AM"; as the end of a range
        /// (<paramref name="is_end"/>) the end of the day reads "24:00" rather than "00:00".
        /// </summary>
        public string FormatLocal(string language, bool is_end)
        {
            var minutes = Value * 30;
            var hours = is_end ? minutes / 60 : minutes / 60 % 24;
            if (language == "DE")
                return $"{hours:00}:{minutes % 60:00}";
            var hour12 = hours % 12 == 0 ? 12 : hours % 12;
            return $"{hour12}:{minutes % 60:00} {(hours % 24 < 12 ? "AM" : "PM")}";
        }

        public bool Equals(Halfhour other) => Value == other.Value;
        public override bool Equals(object obj) => obj is Halfhour other && Equals(other);
        public override int GetHashCode() => Value;
        public override string ToString() => Value.ToString();
    }
}
