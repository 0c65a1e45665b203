using ALVITIA.Standard;

namespace ALVITIA.Models
{
    /// <summary>
    /// The row id of an operation, kept apart from other ids by its type.
    /// </summary>
    public readonly struct OperationIdentifier : IEquatable<OperationIdentifier>
    {
        private readonly long _id;

        public OperationIdentifier(long id)
        {
            _id = id;
        }

        public static implicit operator OperationIdentifier(RowIdentifier id) => new OperationIdentifier((long)id);

        public static explicit operator RowIdentifier(OperationIdentifier id) => (RowIdentifier)id._id;

        public static explicit operator long(OperationIdentifier id) => id._id;

        public bool Equals(OperationIdentifier other) => _id == other._id;

        public override bool Equals(object obj) => obj is OperationIdentifier other && Equals(other);

        public override int GetHashCode() => _id.GetHashCode();

        public static bool operator ==(OperationIdentifier a, OperationIdentifier b) => a._id == b._id;

        public static bool operator !=(OperationIdentifier a, OperationIdentifier b) => a._id != b._id;

        public override string ToString() => _id.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}
