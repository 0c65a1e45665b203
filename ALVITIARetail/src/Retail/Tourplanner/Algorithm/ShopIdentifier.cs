using ALVITIA.Standard;

namespace ALVITIA.Retail.Tourplanner.Algorithm
{
    /// <summary>
    /// The row id of a shop, kept apart from other ids by its type.
    /// </summary>
    public readonly struct ShopIdentifier : IEquatable<ShopIdentifier>
    {
        private readonly long _id;

        public ShopIdentifier(long id)
        {
            _id = id;
        }

        public static implicit operator ShopIdentifier(RowIdentifier id) => new ShopIdentifier((long)id);

        /// <summary>
        /// For plain numbers (0 stands for no shop).
        /// </summary>
        public static implicit operator ShopIdentifier(int id) => new ShopIdentifier(id);

        public static explicit operator RowIdentifier(ShopIdentifier id) => (RowIdentifier)id._id;

        public static explicit operator long(ShopIdentifier id) => id._id;

        public bool Equals(ShopIdentifier other) => _id == other._id;

        public override bool Equals(object obj) => obj is ShopIdentifier other && Equals(other);

        public override int GetHashCode() => _id.GetHashCode();

        public static bool operator ==(ShopIdentifier a, ShopIdentifier b) => a._id == b._id;

        public static bool operator !=(ShopIdentifier a, ShopIdentifier b) => a._id != b._id;

        public override string ToString() => _id.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}
