namespace ALVITIA.Standard
{
    /// <summary>
    /// A list that equals another list with the same items in the same order, so records holding
    /// lists (user roles, names) compare by content.
    /// </summary>
    public sealed class EquatableList<T> : List<T>, IEquatable<EquatableList<T>>
    {
        public static EquatableList<T> Empty => new EquatableList<T>();

        public EquatableList()
        {
        }

        public EquatableList(IEnumerable<T> items) : base(items)
        {
        }

        public static implicit operator EquatableList<T>(T[] items) => new EquatableList<T>(items);

        public bool Equals(EquatableList<T> other) => other != null && this.SequenceEqual(other);

        public override bool Equals(object obj) => obj is EquatableList<T> other && Equals(other);

        public override int GetHashCode()
        {
            var hash = new HashCode();
            foreach (var item in this)
            {
                hash.Add(item);
            }
            return hash.ToHashCode();
        }

        public override string ToString() => string.Join(",", this);
    }
}
