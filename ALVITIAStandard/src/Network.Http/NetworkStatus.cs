namespace ALVITIA.Network.Http
{
    /// <summary>
    /// How a request went, as flags: a failure may carry several (e.g. a timeout on a lost
    /// connection).
    /// </summary>
    [Flags]
    public enum NetworkStatus
    {
        Undefined = 0,
        Success = 1 << 0,
        Ok = Success,
        Offline = 1 << 1,
        NoConnection = 1 << 2,
        Timeout = 1 << 3,
        ConnectionLost = 1 << 4,
        WebErrorOccured = 1 << 5,
        ResolveDNSFailure = 1 << 6,
        ConnectionRefused = 1 << 7,
        CustomTLSRenegotiationBugInTargetSoftware = 1 << 8,
        CustomNoProgressBugInTargetSoftware = 1 << 9,
        CustomConnectivityNoRoute = 1 << 10,
        CustomSynchronizationServiceResultConnectivityOK = 1 << 11,
    }
}
