namespace ALVITIA.Standard
{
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
}
