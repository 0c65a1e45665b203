using ALVITIA.Standard;

namespace ALVITIA.Models
{
    /// <summary>
    /// The row id of an operation's shop assignment, kept apart from other ids by its type.
    /// </summary>
    public readonly struct OperationShopIdentifier : IEquatable<OperationShopIdentifier>
    {
        private readonly long _id;

        public OperationShopIdentifier(long id)
        {
            _id = id;
        }

        public static implicit operator OperationShopIdentifier(RowIdentifier id) => new OperationShopIdentifier((long)id);

        public static explicit operator RowIdentifier(OperationShopIdentifier id) => (RowIdentifier)id._id;

        public static explicit operator long(OperationShopIdentifier id) => id._id;

        public bool Equals(OperationShopIdentifier other) => _id == other._id;

        public override bool Equals(object obj) => obj is OperationShopIdentifier other && Equals(other);

        public override int GetHashCode() => _id.GetHashCode();

        public static bool operator ==(OperationShopIdentifier a, OperationShopIdentifier b) => a._id == b._id;

        public static bool operator !=(OperationShopIdentifier a, OperationShopIdentifier b) => a._id != b._id;

        public override string ToString() => _id.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}
