namespace ALVITIA.Standard
{
    /// <summary>
    /// A day of a plan counted from 0; shown to people counted from 1
    /// (<see cref="ToFormattedNumber"/>).
    /// </summary>
    public struct DayNumber : IEquatable<DayNumber>, IComparable<DayNumber>
    {
        public DayNumber(int value)
        {
            Value = value;
        }

        public int Value { get; set; }

        public int ToFormattedNumber() => Value + 1;

        public static DayNumber FromFormattedNumber(int formatted_number) => new DayNumber(formatted_number - 1);

        public static DayNumber operator +(DayNumber day, int days) => new DayNumber(day.Value + days);
        public static DayNumber operator -(DayNumber day, int days) => new DayNumber(day.Value - days);
        public static DayNumber operator ++(DayNumber day) => new DayNumber(day.Value + 1);
        public static int operator -(DayNumber a, DayNumber b) => a.Value - b.Value;
        public static bool operator ==(DayNumber a, DayNumber b) => a.Value == b.Value;
        public static bool operator !=(DayNumber a, DayNumber b) => a.Value != b.Value;
        public static bool operator <(DayNumber a, DayNumber b) => a.Value < b.Value;
        public static bool operator >(DayNumber a, DayNumber b) => a.Value > b.Value;
        public static bool operator <=(DayNumber a, DayNumber b) => a.Value <= b.Value;
        public static bool operator >=(DayNumber a, DayNumber b) => a.Value >= b.Value;

        public bool Equals(DayNumber other) => Value == other.Value;
        public override bool Equals(object obj) => obj is DayNumber other && Equals(other);
        public override int GetHashCode() => Value;
        public int CompareTo(DayNumber other) => Value.CompareTo(other.Value);

        public override string ToString() => ToFormattedNumber().ToString();
    }
}
