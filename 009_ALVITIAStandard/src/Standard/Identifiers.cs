namespace ALVITIA.Standard
{
    /// <summary>
    /// The id of a row in its table (on its server); 0 means none.
    /// </summary>
    public enum RowIdentifier : long
    {
        Zero = 0,
        DefaultValue = 0,
    }

    /// <summary>
    /// The number of a server the app syncs with (<see cref="Server.ServerId"/>); 0 means none or
    /// any.
    /// </summary>
    public enum ServerIdentifier : byte
    {
        None = 0,
        NONE = None,
        Null = None,
        NULL = None,
        NullValue = None,
        Invalid = None,
        Unknown = None,
        UnknownHost = None,
        UNINITIALIZED = None,
        Any = None,
        Primary = 1,
        Default = Primary,
        Master = Primary,
        Secondary = 2,
        Server99 = 99,
        /// <summary>
        /// Rows kept on this device only, not on a server.
        /// </summary>
        Local = 254,
        LocalData = Local,
        PERSISTED = Local,
    }

    /// <summary>
    /// The id of a tenant on a server.
    /// </summary>
    public enum TenantIdentifier : long
    {
        None = 0,
        Server99 = 99,
    }

    /// <summary>
    /// The id of a user row.
    /// </summary>
    public enum UserIdentifier : long
    {
        Null = 0,
    }

    public static class IdentifierExtensions
    {
        public static bool IsNull(this RowIdentifier id) => id == RowIdentifier.Zero;
        public static bool IsNotNull(this RowIdentifier id) => id != RowIdentifier.Zero;

        /// <summary>
        /// Null for the id 0, so that "no row" reads as null.
        /// </summary>
        public static RowIdentifier? NullIfZero(this RowIdentifier id) => id == RowIdentifier.Zero ? (RowIdentifier?)null : id;

        public static bool IsNull(this ServerIdentifier id) => id == ServerIdentifier.None;
    }
}
