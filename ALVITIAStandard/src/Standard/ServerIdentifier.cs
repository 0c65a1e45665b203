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
        /// <summary>
        /// Fallbacks where no server is known: the first server.
        /// </summary>
        Legacy = Primary,
        Di3 = Primary,
        ServerRow = Primary,
        Secondary = 2,
        Server99 = 99,
        /// <summary>
        /// The account server (project "account", <see cref="Server99"/>): the names the code
        /// uses where it leaves that server out when it looks for a data server.
        /// </summary>
        TrainingServer = Server99,
        Microsoft = Server99,
        Android = Server99,
        RETAIL_MOBILE_APP = Server99,
        /// <summary>
        /// Rows kept on this device only, not on a server.
        /// </summary>
        Local = 254,
        LocalData = Local,
        PERSISTED = Local,
    }
}
