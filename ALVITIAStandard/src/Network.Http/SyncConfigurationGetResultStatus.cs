namespace ALVITIA.Network.Http
{
    /// <summary>
    /// How fetching the sync configuration from a server went.
    /// </summary>
    public enum SyncConfigurationGetResultStatus
    {
        Unknown,
        Success,
        NotModified,
        Failed,
    }
}
