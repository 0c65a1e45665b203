namespace ALVITIA.Standard
{
    public static class IdentifierExtensions
    {
        public static bool IsNull(this RowIdentifier id) => id == RowIdentifier.Zero;
        public static bool IsNotNull(this RowIdentifier id) => id != RowIdentifier.Zero;

        /// <summary>
        /// Null for the id 0, so that "no row" reads as null.
        /// </summary>
        public static RowIdentifier? NullIfZero(this RowIdentifier id) => id == RowIdentifier.Zero ? null : id;

        public static bool IsNull(this ServerIdentifier id) => id == ServerIdentifier.None;
    }
}
