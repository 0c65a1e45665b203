using System;
using ALVITIA.Standard;

namespace ALVITIA.Retail.Tourplanner.Algorithm
{
    /// <summary>
    /// Row id of a tourplanner tour as the planner uses it; 0 (default) means none.
    /// </summary>
    public readonly struct TourplannerTourIdentifier : IEquatable<TourplannerTourIdentifier>, IComparable<TourplannerTourIdentifier>
    {
        public readonly long Value;

        public static readonly TourplannerTourIdentifier Empty = default;
        public static readonly TourplannerTourIdentifier Invalid = default;

        public TourplannerTourIdentifier(long value)
        {
            Value = value;
        }

        public static implicit operator TourplannerTourIdentifier(long value) => new TourplannerTourIdentifier(value);
        public static explicit operator long(TourplannerTourIdentifier id) => id.Value;
        public static implicit operator TourplannerTourIdentifier(RowIdentifier id) => new TourplannerTourIdentifier((long)id);
        public static implicit operator RowIdentifier(TourplannerTourIdentifier id) => (RowIdentifier)id.Value;

        public static bool operator ==(TourplannerTourIdentifier a, TourplannerTourIdentifier b) => a.Value == b.Value;
        public static bool operator !=(TourplannerTourIdentifier a, TourplannerTourIdentifier b) => a.Value != b.Value;

        public bool Equals(TourplannerTourIdentifier other) => Value == other.Value;
        public override bool Equals(object obj) => obj is TourplannerTourIdentifier other && Equals(other);
        public override int GetHashCode() => Value.GetHashCode();
        public int CompareTo(TourplannerTourIdentifier other) => Value.CompareTo(other.Value);
        public override string ToString() => Value.ToString();
    }
}
