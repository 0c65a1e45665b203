using System;
using ALVITIA.Standard;

namespace ALVITIA.Retail.Tourplanner.Algorithm
{
    /// <summary>
    /// Row id of a tourplanner startingpoint as the planner uses it; 0 (default) means none.
    /// </summary>
    public readonly struct TourplannerStartingpointIdentifier : IEquatable<TourplannerStartingpointIdentifier>, IComparable<TourplannerStartingpointIdentifier>
    {
        public readonly long Value;

        public static readonly TourplannerStartingpointIdentifier Empty = default;
        public static readonly TourplannerStartingpointIdentifier Invalid = default;

        public TourplannerStartingpointIdentifier(long value)
        {
            Value = value;
        }

        public static implicit operator TourplannerStartingpointIdentifier(long value) => new TourplannerStartingpointIdentifier(value);
        public static explicit operator long(TourplannerStartingpointIdentifier id) => id.Value;
        public static implicit operator TourplannerStartingpointIdentifier(RowIdentifier id) => new TourplannerStartingpointIdentifier((long)id);
        public static implicit operator RowIdentifier(TourplannerStartingpointIdentifier id) => (RowIdentifier)id.Value;

        public static bool operator ==(TourplannerStartingpointIdentifier a, TourplannerStartingpointIdentifier b) => a.Value == b.Value;
        public static bool operator !=(TourplannerStartingpointIdentifier a, TourplannerStartingpointIdentifier b) => a.Value != b.Value;

        public bool Equals(TourplannerStartingpointIdentifier other) => Value == other.Value;
        public override bool Equals(object obj) => obj is TourplannerStartingpointIdentifier other && Equals(other);
        public override int GetHashCode() => Value.GetHashCode();
        public int CompareTo(TourplannerStartingpointIdentifier other) => Value.CompareTo(other.Value);
        public override string ToString() => Value.ToString();
    }
}
